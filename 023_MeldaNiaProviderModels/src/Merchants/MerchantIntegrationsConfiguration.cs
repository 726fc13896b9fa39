/*
 * Per-merchant identifiers and keys for tag manager, analytics, site verification, maps, a pixel
 * and push notifications, all stored as strings.
 */
namespace MeldaNia.Provider.Models.Merchants
{
    public class MerchantIntegrationsConfiguration
    {
        public string GoogleTagManagerId { get; set; }
        public string GoogleAnalyticsId { get; set; }
        public string GoogleSiteVerification { get; set; }
        public string GoogleMapsApiKey { get; set; }
        public string FacebookPixelId { get; set; }
        public string OneSignalAppId { get; set; }
        public string OneSignalRestApiKey { get; set; }
    }
}
