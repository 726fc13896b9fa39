/*
 * GET request for one merchant's featured items, filtered by featured status and by sale channel.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Catalog
{
    public class GetFeaturedItemsRequest : Request
    {
        public string MerchantId { get; set; }
        /// <summary>
        /// Defaults to StatusFeatured.Both, while SellLocal and SellOnline stay false unless they
        /// are set after construction.
        /// </summary>
        public StatusFeatured Status { get; set; } = StatusFeatured.Both;
        public bool SellLocal { get; set; }
        public bool SellOnline { get; set; }

        public GetFeaturedItemsRequest(string accessToken, string merchantId)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.GET;
            AddBearerAuthentication(accessToken);

            MerchantId = merchantId;
        }
    }
}
