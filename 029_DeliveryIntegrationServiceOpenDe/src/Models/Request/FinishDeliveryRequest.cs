/*
 * Completion body with the finish time and an optional observation text.
 */
using System;

namespace DeliveryIntegration.Service.OpenDelivery.Models.Request
{
    public partial class FinishDeliveryRequest
    {
        public DateTime finishDate { get; set; }
        public string observation { get; set; }
    }
}
