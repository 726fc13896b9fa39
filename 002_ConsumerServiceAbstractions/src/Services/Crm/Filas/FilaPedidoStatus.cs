/*
 * Pairs an integer order code with a status string; nothing validates it.
 */
namespace Consumer.ServiceAbstractions.Services.Crm.Filas
{
    public class FilaPedidoStatus
    {
        public int CodigoPedido { get; set; }
        public string Status { get; set; }
    }
}
