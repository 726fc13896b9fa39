/*
 * Reduces an open order to its code and number.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class PedidoAbertoView
    {
        public int Codigo { get; set; }
        public int Numero { get; set; }
    }
}
