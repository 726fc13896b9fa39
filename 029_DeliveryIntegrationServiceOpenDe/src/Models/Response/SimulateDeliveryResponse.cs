/*
 * Simulation reply with price, vehicle availability and estimated times for pickup and delivery.
 */
namespace DeliveryIntegration.Service.OpenDelivery.Models.Response
{
    public class SimulateDeliveryResponse : ResponseBase
    {
        public DeliveryPrice deliveryPrice { get; set; }
        public Vehicles vehicles { get; set; }
        public ETAs ETAs { get; set; }
    }
}
