/*
 * Availability query body: the shared delivery fields plus an online payment flag.
 */
namespace DeliveryIntegration.Service.OpenDelivery.Models.Request
{
    public class SimulateDeliveryRequest : BaseDelivery
    {
        public bool onlinePayment { get; set; }
    }
}
