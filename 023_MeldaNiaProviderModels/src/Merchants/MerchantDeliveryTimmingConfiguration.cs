/*
 * Delivery timing as minimum, maximum and average preparation integers, plus an estimated block.
 * Delivery fees use the same estimated type.
 */
namespace MeldaNia.Provider.Models.Merchants
{
    public class MerchantDeliveryTimmingConfiguration
    {
        public int MinimumDeliveryTime { get; set; }
        public int MaximumDeliveryTime { get; set; }
        public int AveragePreparationTime { get; set; }

        public MerchantDeliveryEstimatedTimmingConfiguration EstimatedTimming { get; set; }
    }

    /// <summary>
    /// Estimated bounds with a text description. Minimum and maximum are separate integers, and
    /// nothing here keeps the minimum at or below the maximum.
    /// </summary>
    public class MerchantDeliveryEstimatedTimmingConfiguration
    {
        public int EstimatedMinimumDeliveryTime { get; set; }
        public int EstimatedMaximumDeliveryTime { get; set; }
        public string EstimatedDeliveryTimeDescription { get; set; }
    }
}
