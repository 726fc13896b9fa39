/*
 * Adds a Money amount, TotalToCollect, to the partial FinishDeliveryRequest that
 * FinishDeliveryAsync sends.
 */
using DeliveryIntegration.Service.OpenDelivery.Enums;
using DeliveryIntegration.Service.OpenDelivery.Models.OpenDeliveryDomain;

namespace DeliveryIntegration.Service.OpenDelivery.Models.Request
{
    public partial class FinishDeliveryRequest
    {
        public Money TotalToCollect { get; set; }
    }
}
