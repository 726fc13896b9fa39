/*
 * Posts an order's id, merchant id and OrderStatus as a JSON body with a bearer token. The
 * constructor sets only the transport details, so callers assign the three fields afterwards.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Polling
{
    public class PublishOrderRequest : Request
    {
        public string Id { get; set; }
        public string MerchantId { get; set; }
        public OrderStatus Status { get; set; }

        public PublishOrderRequest(string accessToken)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;

            AddBearerAuthentication(accessToken);
        }
    }
}
