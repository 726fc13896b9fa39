/*
 * Builds a form-encoded GET request asking about a customer's orders. The two-argument constructor
 * sets the transport and bearer token through the token-only one and then sets CustomerId.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Sales
{
    public class ExistsCustomerOrdersRequest : Request
    {
        public long CustomerId { get; set; }

        public ExistsCustomerOrdersRequest(string accessToken, long customerId) : this(accessToken)
        {
            CustomerId = customerId;
        }

        public ExistsCustomerOrdersRequest(string accessToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            AddBearerAuthentication(accessToken);
        }
    }
}
