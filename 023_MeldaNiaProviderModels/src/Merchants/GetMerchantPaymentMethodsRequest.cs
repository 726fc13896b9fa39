/*
 * Builds a bearer-authenticated GET request for a merchant's payment methods. The id can be passed
 * to the constructor or set later on MerchantId, because the one-argument constructor sets only
 * the transport details.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Merchants
{
    public class GetMerchantPaymentMethodsRequest : Request
    {
        public string MerchantId { get; set; }

        public GetMerchantPaymentMethodsRequest(string accessToken, string merchantId) : this(accessToken)
        {
            MerchantId = merchantId;
        }

        public GetMerchantPaymentMethodsRequest(string accessToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            AddBearerAuthentication(accessToken);
        }
    }
}
