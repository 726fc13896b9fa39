/*
 * Two flags: one turns on region-based delivery areas, the other makes the ZIP code optional.
 */
namespace MeldaNia.Provider.Models.Merchants
{
    public class MerchantDeliveryAreaConfiguration
    {
        public bool EnableByRegion { get; set; }
        public bool EnableOptionalZipCode { get; set; }
    }
}
