/*
 * Actions that go with a reported delivery problem, used by HandleProblemRequest and serialized by
 * name.
 */
using System.Text.Json.Serialization;

namespace DeliveryIntegration.Service.OpenDelivery.Enums
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum DeliveryActionEnum
    {
        RETURN_TO_STORE,
        DELIVER_PRODUCT,
        CANCEL_DELIVERY
    }
}
