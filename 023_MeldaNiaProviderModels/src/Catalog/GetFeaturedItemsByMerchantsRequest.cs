/*
 * POST request for featured items across several merchants at once. The merchant ids are stored as
 * given, without copying, so a lazy sequence is evaluated only when something enumerates it.
 */
using System.Collections.Generic;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Catalog
{
    public class GetFeaturedItemsByMerchantsRequest : Request
    {
        public IEnumerable<string> MerchantIds { get; set; }

        public GetFeaturedItemsByMerchantsRequest(string accessToken, IEnumerable<string> merchantIds)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;
            AddBearerAuthentication(accessToken);

            MerchantIds = merchantIds;
        }
    }
}
