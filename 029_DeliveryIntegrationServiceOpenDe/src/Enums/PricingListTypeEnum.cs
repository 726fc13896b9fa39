/*
 * NORMAL or DYNAMIC pricing, the same names OrderPickupRequest.PricingListType takes as a string.
 */
using System.Text.Json.Serialization;

namespace DeliveryIntegration.Service.OpenDelivery.Enums
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum PricingListTypeEnum
    {
        NORMAL,
        DYNAMIC
    }
}
