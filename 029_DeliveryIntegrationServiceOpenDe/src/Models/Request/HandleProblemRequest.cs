/*
 * Problem report body with a reason, an action and a message; the order id goes in the URL.
 */
using DeliveryIntegration.Service.OpenDelivery.Enums;

namespace DeliveryIntegration.Service.OpenDelivery.Models.Request
{
    public class HandleProblemRequest
    {
        public ProblemReasonEnum reason { get; set; }
        public DeliveryActionEnum action { get; set; }
        public string message { get; set; }
    }
}
