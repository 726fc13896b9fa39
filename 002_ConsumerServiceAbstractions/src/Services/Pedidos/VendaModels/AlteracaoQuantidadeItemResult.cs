/*
 * Holds the result of changing an item's quantity: a comparison result and the new item code.
 */
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;

namespace Consumer.ServiceAbstractions.Services.Pedidos.VendaModels
{
    public class AlteracaoQuantidadeItemResult
    {
        public ComparacaoResult Comparacao { get; set; }
        public int NovoCodigo { get; set; }
    }
}
