/*
 * Ways an offline payment can be made, exchanged in JSON by member name, so CREDIT_DEBIT appears
 * literally.
 */
using System.Text.Json.Serialization;

namespace DeliveryIntegration.Service.OpenDelivery.Enums
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum PaymenOfflineMethodEnum
    {
        CREDIT,
        DEBIT,
        MEAL_VOUCHER,
        FOOD_VOUCHER,
        PIX,
        CASH,
        CREDIT_DEBIT,
        OTHER
    }
}
