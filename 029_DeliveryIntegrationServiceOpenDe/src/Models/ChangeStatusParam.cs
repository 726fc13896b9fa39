/*
 * Bundles a target integration status with an order action request and a URL, so they can be
 * passed together as one argument.
 */
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Service.OpenDelivery.Models.Orders;

namespace DeliveryIntegration.Service.OpenDelivery.Models
{
    public class ChangeStatusParam
    {
        public StatusOrderIntegration Status { get; set; }
        public OrderActionRequest ActionRequest { get; set; }
        public string Url { get; set; }
    }
}
