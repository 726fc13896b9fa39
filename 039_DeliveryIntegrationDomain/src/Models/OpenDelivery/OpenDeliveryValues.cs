/*
 * Gathers the fixed uppercase text codes of the Open Delivery standard as constants, one static
 * class per field. Order details are then built and compared against these values rather than
 * scattered literals. PaymentBrands also exposes its whole brand list through GetBrands, which
 * returns the private array typed as an IEnumerable. The strings must match the standard exactly,
 * including case, because they are compared as plain text.
 */
using System.Collections.Generic;

namespace DeliveryIntegration.Domain.Models.OpenDelivery
{
    // Valores de texto definidos pelo padrão Open Delivery.

    public static class OrderTypes
    {
        /// <summary>
        /// Values for OrderDetail.Type.
        /// </summary>
        public const string Delivery = "DELIVERY";
        public const string Takeout = "TAKEOUT";
        public const string Indoor = "INDOOR";
    }

    public static class OrderEvents
    {
        /// <summary>
        /// Value for OrderDetail.LastEvent.
        /// </summary>
        public const string Created = "CREATED";
    }

    /// <summary>
    /// Value for OrderDetail.OrderTiming.
    /// </summary>
    public static class OrderTimings
    {
        public const string Instant = "INSTANT";
    }

    public static class DeliveredByTypes
    {
        /// <summary>
        /// Value for Delivery.DeliveredBy.
        /// </summary>
        public const string Merchant = "MERCHANT";
    }

    public static class TakeoutModes
    {
        public const string Default = "DEFAULT";
    }

    /// <summary>
    /// Values for Indoor.Mode; PLACE and TAB sit beside the Indoor.Place and Indoor.Tab fields of
    /// the order.
    /// </summary>
    public static class IndoorModes
    {
        public const string Default = "DEFAULT";
        public const string Place = "PLACE";
        public const string Tab = "TAB";
    }

    /// <summary>
    /// Values for Fee.Type in OrderDetail.OtherFees; FeeReceivedByTypes below supplies
    /// Fee.ReceivedBy.
    /// </summary>
    public static class FeeTypes
    {
        public const string DeliveryFee = "DELIVERY_FEE";
        public const string ServiceFee = "SERVICE_FEE";
    }

    public static class FeeReceivedByTypes
    {
        public const string Merchant = "MERCHANT";
    }

    /// <summary>
    /// Value for Discount.Target.
    /// </summary>
    public static class DiscountTargets
    {
        public const string Cart = "CART";
    }

    public static class Currencies
    {
        /// <summary>
        /// Default currency that PriceCurrency assigns when no other is set.
        /// </summary>
        public const string BrasilianReal = "BRL";
    }

    /// <summary>
    /// Value for PaymentMethod.Type.
    /// </summary>
    public static class PaymentTypes
    {
        public const string Prepaid = "PREPAID";
    }

    /// <summary>
    /// Values for PaymentMethod.Method.
    /// </summary>
    public static class PaymentMethds
    {
        public const string Credit = "CREDIT";
        public const string Debit = "DEBIT";
        public const string CreditDebit = "CREDIT_DEBIT";
        public const string MealVoucher = "MEAL_VOUCHER";
        public const string FoodVoucher = "FOOD_VOUCHER";
        public const string Pix = "PIX";
        public const string Cash = "CASH";
        public const string Other = "OTHER";
    }

    public static class PaymentBrands
    {
        public const string Other = "OTHER";

        /// <summary>
        /// The last entry comes from the Other constant above, so GetBrands yields the same OTHER
        /// value that callers compare against.
        /// </summary>
        private static readonly string[] Brands =
        {
            "VISA", "MASTERCARD", "DINERS", "AMEX", "HIPERCARD", "ELO", "AURA", "DISCOVER",
            "VR_BENEFITS", "SODEXO", "TICKET", "GOOD_CARD", "BANESCARD", "SOROCARD", "POLICARD",
            "VALECARD", "AGICARD", "JCB", "CREDSYSTEM", "CABAL", "GREEN_CARD", "VEROCHEQUE",
            "AVISTA", Other
        };

        /// <summary>Todas as bandeiras do padrão, OTHER inclusive.</summary>
        public static IEnumerable<string> GetBrands() => Brands;
    }
}
