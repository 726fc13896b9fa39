/*
 * Holds the base addresses of the Open Delivery hosts and the relative paths appended to them.
 * Each path is built at compile time by joining a private prefix, for auth or logistics, to a
 * suffix, so a URL constant reads like "v1/logistics/cancel". Bases end without a trailing slash
 * and paths start without a leading one, so a caller joining them must add the separator.
 */
namespace DeliveryIntegration.Service.OpenDelivery.Utils
{
    public static class OpenDeliveryConstants
    {
        #region SERVICOS

        public const string BASE_OPENDELIVERY_SANDBOX = "https://api.opendelivery.com.br/od/sb";
        public const string BASE_PICKNGO = "https://api.pickngo.com.br/api/opendelivery";
        public const string BASE_LOGICAL = "https://app2.logical.delivery/api/open-delivery";
        public const string BASE_FOODY = "https://app.foodydelivery.com/opendelivery/api";

        #region ENDPOINTS
        private const string ENDPOINT_AUTH = "oauth";
        private const string ENDPOINT_LOGISTICS = "v1/logistics";

        #endregion

        #region URLS
        /// <summary>
        /// Resolves to "oauth/token".
        /// </summary>
        public const string URL_AUTH_TOKEN = ENDPOINT_AUTH + "/token";

        public const string URL_LOGISTICS_AVAILABILITY = ENDPOINT_LOGISTICS + "/availability";
        public const string URL_LOGISTICS_NEWDELIVERY = ENDPOINT_LOGISTICS + "/delivery";
        /// <summary>
        /// Resolves to the same "v1/logistics/delivery" as URL_LOGISTICS_NEWDELIVERY.
        /// </summary>
        public const string URL_LOGISTICS_DELIVERY = ENDPOINT_LOGISTICS + "/delivery";
        public const string URL_LOGISTICS_READFORPICKUP = ENDPOINT_LOGISTICS + "/readyForPickup";
        public const string URL_LOGISTICS_ORDERPICKED = ENDPOINT_LOGISTICS + "/orderPicked";
        public const string URL_LOGISTICS_FINISHDELIVERY = ENDPOINT_LOGISTICS + "/finishDelivery";
        public const string URL_LOGISTICS_HANDLEPROBLEM = ENDPOINT_LOGISTICS + "/handleProblem";
        public const string URL_LOGISTICS_CANCEL = ENDPOINT_LOGISTICS + "/cancel";


        #endregion

        #endregion
    }
}
