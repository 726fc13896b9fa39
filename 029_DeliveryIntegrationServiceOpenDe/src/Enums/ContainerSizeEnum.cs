/*
 * Container sizes, serialized to JSON as their names, such as "EXTRA_LARGE", instead of numbers.
 */
using System.Text.Json.Serialization;

namespace DeliveryIntegration.Service.OpenDelivery.Enums
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum ContainerSizeEnum
    {
        SMALL,
        MEDIUM,
        LARGE,
        EXTRA_LARGE
    }
}
