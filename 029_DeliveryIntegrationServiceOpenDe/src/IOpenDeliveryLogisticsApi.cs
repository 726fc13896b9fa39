/*
 * Declares the calls to an Open Delivery logistics endpoint, each taking the origin provider and
 * an access token and returning a SendResult. AvailabilityAsync and NewDeliveryAsync take only a
 * request body with no order id. The other six address a delivery by its Guid order id, and
 * DeliveryDetailsAsync and ReadyForPickupAsync send no body.
 */
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Service.OpenDelivery.Models.Request;
using System;
using System.Threading.Tasks;

namespace DeliveryIntegration.Service.OpenDelivery
{
    public interface IOpenDeliveryLogisticsApi
    {
        Task<SendResult> AvailabilityAsync(OpenDeliveryOriginProvider openDeliveryProvider, string token, SimulateDeliveryRequest model);
        Task<SendResult> NewDeliveryAsync(OpenDeliveryOriginProvider openDeliveryProvider, string token, NewDeliveryRequest model);
        Task<SendResult> DeliveryDetailsAsync(OpenDeliveryOriginProvider openDeliveryProvider, string token, Guid orderId);
        Task<SendResult> ReadyForPickupAsync(OpenDeliveryOriginProvider openDeliveryProvider, string token, Guid orderId);
        /// <summary>
        /// OrderPickupRequest carries its pricing list type as a plain string, so the type does not
        /// reject values other than NORMAL and DYNAMIC.
        /// </summary>
        Task<SendResult> OrderPickupAsync(OpenDeliveryOriginProvider openDeliveryProvider, string token, Guid orderId, OrderPickupRequest model);
        Task<SendResult> FinishDeliveryAsync(OpenDeliveryOriginProvider openDeliveryProvider, string token, Guid orderId, FinishDeliveryRequest model);
        Task<SendResult> HandleProblemAsync(OpenDeliveryOriginProvider openDeliveryProvider, string token, Guid orderId, HandleProblemRequest model);
        Task<SendResult> CancelDeliveryAsync(OpenDeliveryOriginProvider openDeliveryProvider, string token, Guid orderId, CancelDeliveryRequest model);
    }
}
