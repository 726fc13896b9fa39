/*
 * GET request for a single item's image record, keyed by item and merchant.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Catalog
{
    public class GetMerchantItemImageRequest : Request
    {
        public string MerchantId { get; set; }
        public string ItemId { get; set; }

        /// <summary>
        /// The constructor takes the item id before the merchant id, the reverse of the property
        /// order, so callers must pass them in that order.
        /// </summary>
        public GetMerchantItemImageRequest(string accessToken, string id, string merchantId)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.GET;
            AddBearerAuthentication(accessToken);

            this.ItemId = id;
            this.MerchantId = merchantId;
        }
    }
}
