/*
 * Lists the reasons a delivery cancellation can carry, used by CancelReasonData and written to and
 * read from JSON as the member names.
 */
using System.Text.Json.Serialization;

namespace DeliveryIntegration.Service.OpenDelivery.Enums
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum CancelReasonEnum
    {
        CONSUMER_CANCELLATION_REQUESTED,
        NO_SHOW,
        PROBLEM_AT_MERCHANT,
        HIGH_ACCEPTANCE_TIME,
        INCORRECT_ORDER_OR_PRODUCT_PICKUP,
        PROBLEM_RESOLUTION,
        DISCOMBINE_ORDER,
        OTHER
    }
}
