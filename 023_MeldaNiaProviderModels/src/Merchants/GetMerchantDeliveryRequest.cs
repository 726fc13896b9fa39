/*
 * Builds a GET request for a merchant's delivery settings. The one-argument constructor sets
 * form-encoded content, GET and the bearer token, and the two-argument one chains to it before
 * setting MerchantId.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Merchants
{
    public class GetMerchantDeliveryRequest : Request
    {
        public string MerchantId { get; set; }

        public GetMerchantDeliveryRequest(string accessToken, string merchantId) : this(accessToken)
        {
            MerchantId = merchantId;
        }

        public GetMerchantDeliveryRequest(string accessToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            AddBearerAuthentication(accessToken);
        }
    }
}
