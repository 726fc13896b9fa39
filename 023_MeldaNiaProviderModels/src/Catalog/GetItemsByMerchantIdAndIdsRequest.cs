/*
 * GET request for specific items of one merchant, selected by id, with an optional active-only
 * filter.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Catalog
{
    public class GetItemsByMerchantIdAndIdsRequest : Request
    {
        /// <summary>
        /// Excluded from System.Text.Json serialization and settable only inside the class, so the
        /// constructor fixes it and it never appears in a serialized body.
        /// </summary>
        [JsonIgnore]
        public string MerchantId { get; private set; }
        public IEnumerable<string> Ids { get; set; }
        public bool OnlyActive { get; set; }

        public GetItemsByMerchantIdAndIdsRequest(string accessToken, string merchantId, IEnumerable<string> ids, bool onlyActive = false)
        {
            // Uses the Text content type, while the other GET requests in this document use Json.
            ContentType = ContentType.Text;
            Method = RequestMethod.GET;
            AddBearerAuthentication(accessToken);
            MerchantId = merchantId;
            Ids = ids;
            OnlyActive = onlyActive;
        }
    }
}
