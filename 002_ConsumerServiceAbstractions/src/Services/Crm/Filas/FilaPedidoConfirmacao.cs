/*
 * Holds a single integer order code and nothing more.
 */
namespace Consumer.ServiceAbstractions.Services.Crm.Filas
{
    public class FilaPedidoConfirmacao
    {
        public int CodigoPedido { get; set; }
    }
}
