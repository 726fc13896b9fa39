/*
 * Builds a GET request asking about a customer's completed orders, keyed by a numeric CustomerId.
 * The token-only constructor sets the transport and bearer token and leaves CustomerId at 0 until
 * it is assigned.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Sales
{
    public class ExistsCustomerCompletedOrdersRequest : Request
    {
        public long CustomerId { get; set; }

        public ExistsCustomerCompletedOrdersRequest(string accessToken, long customerId) : this(accessToken)
        {
            CustomerId = customerId;
        }

        public ExistsCustomerCompletedOrdersRequest(string accessToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            AddBearerAuthentication(accessToken);
        }
    }
}
