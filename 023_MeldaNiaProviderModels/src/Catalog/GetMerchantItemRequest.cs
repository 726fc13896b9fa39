/*
 * GET request for one merchant item by item id and merchant id, both held as strings.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Catalog
{
    public class GetMerchantItemRequest : Request
    {
        public string Id { get; set; }
        public string MerchantId { get; set; }

        /// <summary>
        /// As in the image request, id comes before merchantId. Swapping the two still compiles,
        /// because both are strings.
        /// </summary>
        public GetMerchantItemRequest(string accessToken, string id, string merchantId)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.GET;
            AddBearerAuthentication(accessToken);

            Id = id;
            MerchantId = merchantId;
        }
    }
}
