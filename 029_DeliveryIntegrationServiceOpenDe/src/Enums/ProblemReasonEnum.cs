/*
 * Reasons for reporting a delivery problem, set on HandleProblemRequest.Reason next to a
 * DeliveryActionEnum; JSON carries the member names, and the free-text Details field can add
 * context, for example when OTHER is chosen.
 */
using System.Text.Json.Serialization;

namespace DeliveryIntegration.Service.OpenDelivery.Enums
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum ProblemReasonEnum
    {
        DELIVERYPERSON_OCCURRENCE,
        PAYMENT_PROBLEMS,
        WRONG_PRODUCT_OR_ITEM,
        ORDER_DELAYED,
        ORDER_DAMAGED_OR_VIOLATED,
        CUSTOMER_DID_NOT_PLACE_ORDER,
        CUSTOMER_ADDRESS_UNKNOWN,
        ORDER_MISSING_ITEMS,
        NOBODY_TO_RECEIVE,
        DELIVERYPERSON_WAITING_PAYMENT_FOR_ALREADY_PAID_ORDER,
        ORDER_DELIVERED_WITHOUT_PAYMENT,
        FRAUD_OR_THEFT,
        OTHER
    }
}
