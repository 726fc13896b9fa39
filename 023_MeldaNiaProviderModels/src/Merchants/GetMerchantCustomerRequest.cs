/*
 * Builds a form-encoded GET request for one merchant customer, authenticated by a bearer token.
 * The two-argument constructor runs the one-argument one first and then stores CustomerId, which
 * otherwise stays 0.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Merchants
{
    public class GetMerchantCustomerRequest : Request
    {
        public long CustomerId { get; set; }

        public GetMerchantCustomerRequest(string accessToken, long customerId) : this(accessToken)
        {
            CustomerId = customerId;
        }

        public GetMerchantCustomerRequest(string accessToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            AddBearerAuthentication(accessToken);
        }
    }
}
