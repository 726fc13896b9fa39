namespace DeliveryIntegration.Service.OpenDelivery.Models.Request
{
    /// <summary>
    /// Pricing type is a plain string here, so no enum check applies; it should match
    /// PricingListTypeEnum.
    /// </summary>
    public partial class OrderPickupRequest
    {
        /// <summary>
        /// Acceptable values: [NORMAL, DYNAMIC]
        /// </summary>
        public string PricingListType { get; set; }
    }
}
