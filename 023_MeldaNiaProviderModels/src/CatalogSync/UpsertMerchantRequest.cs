/*
 * Builds an authenticated JSON POST that upserts a merchant together with its DataBaseId.
 */
using System;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogSync
{
    public class UpsertMerchantRequest : Request
    {
        public Guid MerchantId { get; set; }

        public Guid DataBaseId { get; set; }

        public UpsertMerchantRequest(string accessToken, Guid merchantId, Guid dataBaseId)
        {
            this.ContentType = ContentType.Json;
            this.Method = RequestMethod.POST;
            this.AddBearerAuthentication(accessToken);

            // Flagged idempotent before the ids are set. The order does not matter, since the
            // constructor only assigns properties.
            this.IsIdempotent = true;

            this.MerchantId = merchantId;
            this.DataBaseId = dataBaseId;
        }
    }
}
