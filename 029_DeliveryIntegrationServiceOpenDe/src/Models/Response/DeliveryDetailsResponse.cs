/*
 * Delivery details reply with identifiers, merchant, customer name, event history, vehicle, price,
 * times and tracking link. Its vehicle type goes through VehicleTypeEnumConverter, so both a
 * string and an array can be read.
 */
using System.Collections.Generic;

namespace DeliveryIntegration.Service.OpenDelivery.Models.Response
{
    public class DeliveryDetailsResponse : ResponseBase
    {
        public string deliveryId { get; set; }
        public string orderId { get; set; }
        public string orderDisplayId { get; set; }
        public Merchant merchant { get; set; }
        public string customerName { get; set; }
        public List<Event> events { get; set; }
        public VehicleResponse vehicle { get; set; }
        public DeliveryPrice deliveryPrice { get; set; }
        public Times times { get; set; }
        public string externalTrackingURL { get; set; }
    }
}
