/*
 * Creation reply with delivery id, event, completion estimates and details URL; @event maps the
 * JSON key event.
 */
namespace DeliveryIntegration.Service.OpenDelivery.Models.Response
{
    public class NewDeliveryResponse : ResponseBase
    {
        public string deliveryId { get; set; }
        public string @event { get; set; }
        public Completion completion { get; set; }
        public string deliveryDetailsURL { get; set; }
    }
}
