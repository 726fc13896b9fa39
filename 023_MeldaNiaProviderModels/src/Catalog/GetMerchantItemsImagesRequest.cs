/*
 * GET request listing every item image of one merchant. It is keyed only by merchant id, unlike
 * the single-image request, which also takes an item id.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Catalog
{
    public class GetMerchantItemsImagesRequest : Request
    {
        public string MerchantId { get; set; }

        public GetMerchantItemsImagesRequest(string accessToken, string merchantId)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.GET;
            AddBearerAuthentication(accessToken);

            MerchantId = merchantId;
        }
    }
}
