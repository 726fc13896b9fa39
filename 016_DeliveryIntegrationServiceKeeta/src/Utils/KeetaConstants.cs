/*
 * Keeta open-delivery base address plus relative paths for the OAuth token, orders and event
 * polling, all held as constants.
 */
namespace DeliveryIntegration.Service.Keeta.Utils
{
    public static class KeetaConstants
    {
        public const string BASE_KEETA = "https://open.mykeeta.com/api/open/opendelivery";

        private const string ENDPOINT_AUTH = "oauth";
        public const string URL_AUTH_TOKEN = "oauth/token";

        public const string ENDPOINT_ORDERS = "v1/orders";
        public const string ENDPOINT_POLLING = "v1/events:polling";
    }
}
