/*
 * Cancellation body with a reason, an action and a free-text message; the order id travels in the
 * URL instead.
 */
using DeliveryIntegration.Service.OpenDelivery.Enums;

namespace DeliveryIntegration.Service.OpenDelivery.Models.Request
{
    public class CancelDeliveryRequest
    {
        public CancelReasonEnum reason { get; set; }
        public DeliveryActionEnum action { get; set; }
        public string message { get; set; }
    }
}
