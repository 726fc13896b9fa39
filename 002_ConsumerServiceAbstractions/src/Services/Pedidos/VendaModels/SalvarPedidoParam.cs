/*
 * Input for saving an order: the PedidoDto, plus one flag to update values and one to validate
 * editing.
 */
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;

namespace Consumer.ServiceAbstractions.Services.Pedidos.VendaModels
{
    public class SalvarPedidoParam
    {
        public bool AtualizarValores { get; set; }
        public PedidoDto Pedido { get; set; }
        public bool ValidarEdicao { get; set; }
    }
}
