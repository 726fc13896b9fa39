/*
 * POST request for promotional items across several merchants, narrowed by a set of item ids.
 */
using System.Collections.Generic;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Catalog
{
    public class GetPromotionalItemsByMerchantsRequest : Request
    {
        public IEnumerable<string> MerchantIds { get; set; }
        /// <summary>
        /// Both id sequences are stored as passed, without copying, so a lazy sequence is evaluated
        /// only when something enumerates it.
        /// </summary>
        public IEnumerable<string> ItemIds { get; set; }

        public GetPromotionalItemsByMerchantsRequest(string accessToken, IEnumerable<string> merchantIds, IEnumerable<string> itemIds)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;
            AddBearerAuthentication(accessToken);

            MerchantIds = merchantIds;
            ItemIds = itemIds;
        }
    }
}
