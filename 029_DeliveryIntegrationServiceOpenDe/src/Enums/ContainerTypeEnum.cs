/*
 * Container kinds, normal or thermic, sent as JSON strings rather than numbers.
 */
using System.Text.Json.Serialization;

namespace DeliveryIntegration.Service.OpenDelivery.Enums
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum ContainerTypeEnum
    {
        NORMAL,
        THERMIC
    }
}
