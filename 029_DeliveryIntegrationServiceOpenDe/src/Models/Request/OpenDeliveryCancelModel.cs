/*
 * Body for CancelDeliveryAsync: a nested CancelReasonData holding the enum reason and a detailed
 * text, plus the containers involved.
 */
using DeliveryIntegration.Service.OpenDelivery.Enums;

namespace DeliveryIntegration.Service.OpenDelivery.Models.Request
{
    public class CancelDeliveryRequest
    {
        public CancelReasonData CancelReason { get; set; }
        public ContainersData Containers { get; set; }

    }
    public class CancelReasonData
    {
        public CancelReasonEnum CancellationReason { get; set; }
        public string DetailedDescription { get; set; }
    }
}
