/*
 * Delivery status values, written and read in JSON by member name; because the converter matches
 * names, renaming a member changes the value sent over the wire.
 */
using System.Text.Json.Serialization;

namespace DeliveryIntegration.Service.OpenDelivery.Enums
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum DeliveryEventEnum
    {
        PENDING,
        ACCEPTED,
        REJECTED,
        PICKUP_ONGOING,
        ARRIVED_AT_MERCHANT,
        ORDER_PICKED,
        DELIVERY_ONGOING,
        ARRIVED_AT_CUSTOMER,
        ORDER_DELIVERED,
        RETURNING_TO_MERCHANT,
        RETURNED_TO_MERCHANT,
        DELIVERY_FINISHED,
        CANCELLED
    }
}
