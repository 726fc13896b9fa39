/*
 * Builds an authenticated form-encoded GET that lists a merchant's sync queue. The nullable
 * Status, Origin and time bounds, together with EntityType, act as optional filters that are null
 * when unused.
 */
using System;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogSync
{
    public class GetSyncQueueRequest : Request
    {
        public Guid MerchantId { get; set; }

        public bool IncludeAllStatuses { get; set; }

        public CatalogChangeStatus? Status { get; set; }

        public CatalogChangeOrigin? Origin { get; set; }

        public string EntityType { get; set; }

        public DateTime? From { get; set; }

        public DateTime? To { get; set; }

        /// <summary>
        /// Defaults to the first page of 50 rows when the caller sets neither value.
        /// </summary>
        public int Page { get; set; } = 1;

        public int PageSize { get; set; } = 50;

        public GetSyncQueueRequest(string accessToken, Guid merchantId)
        {
            this.ContentType = ContentType.FormUrlEncoded;
            this.Method = RequestMethod.GET;
            this.AddBearerAuthentication(accessToken);
            this.MerchantId = merchantId;
        }
    }
}
