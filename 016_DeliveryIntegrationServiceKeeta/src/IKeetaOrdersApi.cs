/*
 * Keeta-specific order calls layered on the Open Delivery orders API. Every method takes an
 * AuthContext and returns the raw SendResult, covering event polling and acknowledgement, delivery
 * details, status changes and decryption of a list of cipher texts in one call.
 */
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Domain.Models.Responses;
using DeliveryIntegration.Service.Keeta.Services.Orders.Models;
using DeliveryIntegration.Service.OpenDelivery;
using DeliveryIntegration.Service.OpenDelivery.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DeliveryIntegration.Service.Keeta
{
    public interface IKeetaOrdersApi : IOpenDeliveryOrdersApi
    {
        Task<SendResult> GetEventsAsync(AuthContext authContext);

        Task<SendResult> AcknowledgeEvent(AuthContext authContext, NewEventsResponse newEvent);

        Task<SendResult> DeliveryDetailsAsync(AuthContext authContext, string orderId);

        Task<SendResult> ChangeOrderStatusAsync(AuthContext authContext, string orderId, ChangeStatusParam param);

        Task<SendResult> BatchDecrypt(AuthContext authContext, List<string> cipherTexts);
    }
}
