/*
 * Builds an authenticated JSON POST that carries a merchant id and a list of item entries to
 * upsert.
 */
using System;
using System.Collections.Generic;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public class BatchUpsertItemRequest : Request
    {
        /// <summary>
        /// Fixed bound of 40 entries per batch. For example, 95 items fit in three requests holding
        /// 40, 40 and 15.
        /// </summary>
        public const int MaxBatchSize = 40;

        public Guid MerchantId { get; set; }

        /// <summary>
        /// Starts as an empty list, so entries can be added right after construction.
        /// </summary>
        public List<BatchUpsertItemEntry> Items { get; set; } = new List<BatchUpsertItemEntry>();

        public BatchUpsertItemRequest(string accessToken, Guid merchantId)
        {
            this.ContentType = ContentType.Json;
            this.Method = RequestMethod.POST;
            this.AddBearerAuthentication(accessToken);

            this.MerchantId = merchantId;
        }
    }
}
