/*
 * Links an order code to a tab number; both are plain ints, 0 when unset.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class ComandaInfo
    {
        public int CodigoPedido { get; set; }
        public int NumeroComanda { get; set; }
    }
}
