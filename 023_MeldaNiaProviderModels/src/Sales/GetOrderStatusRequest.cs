/*
 * Builds a GET request for an order's status. Construction chains, so form-encoded content, GET
 * and the bearer token are set before OrderId, which stays null with the token-only constructor.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Sales
{
    public class GetOrderStatusRequest : Request
    {
        public string OrderId { get; set; }

        public GetOrderStatusRequest(string accessToken, string orderId) : this(accessToken)
        {
            OrderId = orderId;
        }

        public GetOrderStatusRequest(string accessToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            AddBearerAuthentication(accessToken);
        }
    }
}
