/*
 * Cancellation reply: common title and status plus an additional charges flag.
 */
namespace DeliveryIntegration.Service.OpenDelivery.Models.Response
{
    public class CancelDeliveryResponse : ResponseBase
    {
        public bool additionalCharges { get; set; }
    }
}
