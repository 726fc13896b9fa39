/*
 * Builds a bearer-authenticated, form-encoded GET request for one merchant by its string id.
 * Constructing with only the token leaves MerchantId null until the caller assigns it.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Merchants
{
    public class GetMerchantRequest : Request
    {
        public string MerchantId { get; set; }

        public GetMerchantRequest(string accessToken, string merchantId) : this(accessToken)
        {
            MerchantId = merchantId;
        }

        public GetMerchantRequest(string accessToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            AddBearerAuthentication(accessToken);
        }
    }
}
