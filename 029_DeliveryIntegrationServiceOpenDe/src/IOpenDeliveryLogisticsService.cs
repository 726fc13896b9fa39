/*
 * Service-level contract over the logistics calls: its methods take local integer order and user
 * ids instead of Guids and return domain models, a bool or an execution response.
 * ReceberEventosAsync takes a nullable provider, so callers may pass null.
 */
using Consumer.CommonObjects.Responses;
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Models;
using System.Threading.Tasks;

namespace DeliveryIntegration.Service.OpenDelivery
{
    public interface IOpenDeliveryLogisticsService
    {
        Task<LiberacaoDeliveryModel> ObterLiberacaoDeliveryAsync(OpenDeliveryOriginProvider openDeliveryProvider, int localOrderId);
        Task<RetornoSolicitacaoDeliveryModel> SolicitarEntregadorAsync(OpenDeliveryOriginProvider openDeliveryProvider, int localOrderId, int localUserId, FormaPagamentoEntrega formaPagamento);
        Task<bool> CancelarEntregadorAsync(OpenDeliveryOriginProvider openDeliveryProvider, int localOrderId);
        Task<ListResponse<EventoModel>> ReceberEventosAsync(OpenDeliveryOriginProvider? openDeliveryProvider);
        Task<IExecutionResponse> AlterarStatusPedidoAsync(int orderIntegrationID, OrderStatusChangeParam param);
    }
}
