/*
 * Builds a GET request asking whether a merchant is open. The two-argument constructor runs the
 * token-only one, which sets form-encoded content, GET and the bearer token, and then stores
 * MerchantId.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Polling
{
    public class MerchantStatusRequest : Request
    {
        public string MerchantId { get; set; }

        public MerchantStatusRequest(string accessToken, string merchantId) : this(accessToken)
        {
            MerchantId = merchantId;
        }

        public MerchantStatusRequest(string accessToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            AddBearerAuthentication(accessToken);
        }
    }
}
