/*
 * Order-side contract taking an optional OpenDeliveryOriginProvider for events, but a nullable
 * short subProviderId, next to the integration order id, when changing status.
 */
using Consumer.CommonObjects.Responses;
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Models;
using System.Threading.Tasks;

namespace DeliveryIntegration.Service.OpenDelivery
{
    public interface IOpenDeliveryOrdersService
    {
        Task<ListResponse<EventoModel>> ReceberEventosAsync(OpenDeliveryOriginProvider? subProviderId);
        Task<IExecutionResponse> AlterarStatusPedidoAsync(int orderIntegrationID, OrderStatusChangeParam param, short? subProviderId);
    }
}
