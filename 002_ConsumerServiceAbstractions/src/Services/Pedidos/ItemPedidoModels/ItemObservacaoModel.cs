/*
 * Observation of an item: a list of ItemExibicaoInt32 entries and a free-text string, both
 * starting empty rather than null.
 */
using System.Collections.Generic;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;

namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    public class ItemObservacaoModel
    {
        public List<ItemExibicaoInt32> Lista { get; set; } = new List<ItemExibicaoInt32>();
        public string Livre { get; set; } = string.Empty;
    }
}
