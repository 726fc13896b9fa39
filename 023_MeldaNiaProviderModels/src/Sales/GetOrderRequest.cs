/*
 * Builds a bearer-authenticated GET request for one order by its string OrderId. The two-argument
 * constructor sets OrderId after the token-only one has set the content type and method.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Sales
{
    public class GetOrderRequest : Request
    {
        public string OrderId { get; set; }

        public GetOrderRequest(string accessToken, string orderId) : this(accessToken)
        {
            OrderId = orderId;
        }

        public GetOrderRequest(string accessToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            AddBearerAuthentication(accessToken);
        }
    }
}
