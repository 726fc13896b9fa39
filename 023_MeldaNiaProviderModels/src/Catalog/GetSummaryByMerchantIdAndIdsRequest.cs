/*
 * POST request for summary data on selected items of one merchant.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Catalog
{
    public class GetSummaryByMerchantIdAndIdsRequest : Request
    {
        /// <summary>
        /// Ignored by System.Text.Json, so only Ids and OnlyActive reach a serialized body. Unlike
        /// in the items-by-ids request, this setter is public.
        /// </summary>
        [JsonIgnore]
        public string MerchantId { get; set; }
        public IEnumerable<string> Ids { get; set; }
        public bool OnlyActive { get; set; }

        /// <summary>
        /// When the caller omits onlyActive, it defaults to false.
        /// </summary>
        public GetSummaryByMerchantIdAndIdsRequest(string accessToken, string merchantId, IEnumerable<string> ids, bool onlyActive = false)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;
            AddBearerAuthentication(accessToken);
            MerchantId = merchantId;
            Ids = ids;
            OnlyActive = onlyActive;
        }
    }
}
