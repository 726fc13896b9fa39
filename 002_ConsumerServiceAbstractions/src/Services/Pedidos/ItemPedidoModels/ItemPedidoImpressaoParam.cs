/*
 * Print request options: an optional kitchen code, an int list named ItensImpressos that starts
 * null, and notification and mark-as-produced flags.
 */
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    public class ItemPedidoImpressaoParam
    {
        public int? CodigoCozinha { get; set; }
        public bool InserirMensagemNotificacao { get; set; }
        public List<int> ItensImpressos { get; set; }
        public bool MarcarComoProduzidoEntregue { get; set; }
    }
}
