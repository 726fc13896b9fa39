/*
 * Result of preparing an item removal: the item view, the items whose stock goes back, and flags
 * for whether the item was printed and whether it has payment.
 */
using System.Collections.Generic;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels
{
    public class PrepararExclusaoItemResult
    {
        public PedidoItemVisaoModel Item { get; set; }
        public bool ItemImpresso { get; set; }
        public List<PedidoItemDevolucao> ItensDevolucao { get; set; }
        public bool TemPagamento { get; set; }
    }
}
