/*
 * Authenticated JSON PUT carrying a merchant id and a URL, with the caller's spec value sent as a
 * Spec header.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.MeldaNia
{
    public class ClearAllFromCacheRequest : Request
    {
        public string MerchantId { get; set; }

        public string Url { get; set; }
        
        /// <summary>
        /// All four arguments come through this single constructor; there is no chained token-only
        /// form.
        /// </summary>
        public ClearAllFromCacheRequest(string accessToken, string merchantId, string url, string spec)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.PUT;

            AddBearerAuthentication(accessToken);
            AddHeader("Spec", spec);

            MerchantId = merchantId;
            Url = url;
        }
    }
}
