/*
 * Whether payment is offline or online, serialized in JSON by name.
 */
using System.Text.Json.Serialization;

namespace DeliveryIntegration.Service.OpenDelivery.Enums
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum PaymentMethodEnum
    {
        OFFLINE,
        ONLINE
    }
}
