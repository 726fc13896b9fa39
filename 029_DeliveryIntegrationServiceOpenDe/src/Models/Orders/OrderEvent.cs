/*
 * Event notice: its id and type, the order id and URL it refers to, creation time, source app and
 * virtual brand.
 */
using System;

namespace DeliveryIntegration.Service.OpenDelivery.Models.Orders
{
    public class OrderEvent
    {
        public string EventId { get; set; }
        public string EventType { get; set; }
        public string OrderId { get; set; }
        public string OrderURL { get; set; }
        public DateTime CreatedAt { get; set; }
        public string SourceAppId { get; set; }
        public string VirtualBrand { get; set; }
    }
}
