/*
 * Optional order code and order-integration code for a provider query.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.IntegracaoPedidoModels
{
    public class ProvedorParam
    {
        public int? CodigoPedido { get; set; }

        public int? CodigoOrderIntegration { get; set; }
    }
}
