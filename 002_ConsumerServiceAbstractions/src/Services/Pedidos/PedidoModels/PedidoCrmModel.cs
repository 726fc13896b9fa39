/*
 * Pairs an order code with its optional client code, for CRM listings.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class PedidoCrmModel
    {
        public int? CodigoCliente { get; set; }
        public int CodigoPedido { get; set; }
    }
}
