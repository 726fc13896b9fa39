/*
 * Body for HandleProblemAsync: a reason and an action, both serialized by enum name, plus
 * free-text details and container data.
 */
using DeliveryIntegration.Service.OpenDelivery.Enums;
using System;

namespace DeliveryIntegration.Service.OpenDelivery.Models.Request
{
    public class HandleProblemRequest
    {
        public ProblemReasonEnum Reason { get; set; }
        public DeliveryActionEnum Action { get; set; }
        public string Details { get; set; }
        public ContainersData Containers { get; set; }
    }
}
