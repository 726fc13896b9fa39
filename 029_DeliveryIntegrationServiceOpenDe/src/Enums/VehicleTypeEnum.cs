/*
 * Vehicle kinds, exchanged in JSON by member name, with motorbikes split into bag and box
 * variants.
 */
using System.Text.Json.Serialization;

namespace DeliveryIntegration.Service.OpenDelivery.Enums
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum VehicleTypeEnum
    {
        MOTORBIKE_BAG,
        MOTORBIKE_BOX,
        CAR,
        BICYCLE,
        SCOOTER,
        VUC
    }
}
