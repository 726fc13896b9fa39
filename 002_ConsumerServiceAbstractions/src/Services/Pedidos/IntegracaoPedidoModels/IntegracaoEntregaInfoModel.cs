/*
 * Delivery details from an order integration. It extends ProvedorPedidoModel with the
 * sub-provider, external id, tracking URL, amount, payment method, brand and the assigned
 * collaborator.
 */
namespace Consumer.ServiceAbstractions.Services.Pedidos.IntegracaoPedidoModels
{
    public class IntegracaoEntregaInfoModel: ProvedorPedidoModel
    {
        public short? SubProviderId { get; set; }

        public int? OrderIntegrationId { get; set; }

        public string IdExterno { get; set; }

        public string UrlRastreio { get; set; }

        public double? Valor { get; set; }

        public string FormaPagamento { get; set; }

        public string Bandeira { get; set; }

        public int CodigoColaborador { get; set; }

        public string NomeColaborador { get; set; }
    }
}
