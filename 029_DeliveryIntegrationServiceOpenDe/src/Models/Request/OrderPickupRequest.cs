/*
 * Pickup body with the pickup time, the volume picked and an observation text.
 */
using System;

namespace DeliveryIntegration.Service.OpenDelivery.Models.Request
{
    public partial class OrderPickupRequest
    {
        public DateTime pickupDate { get; set; }
        public int volumePicked { get; set; }
        public string observation { get; set; }
    }
}
