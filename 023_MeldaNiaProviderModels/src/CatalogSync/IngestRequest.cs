/*
 * Builds an authenticated JSON POST that uploads a list of IngestChangeItem records.
 */
using System.Collections.Generic;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogSync
{
    public class IngestRequest : Request
    {
        public List<IngestChangeItem> Items { get; set; }

        public IngestRequest(string accessToken, List<IngestChangeItem> items)
        {
            this.ContentType = ContentType.Json;
            this.Method = RequestMethod.POST;
            this.AddBearerAuthentication(accessToken);

            // The caller's list object itself is stored, so later changes to that list show in
            // Items.
            this.Items = items;

            // Flags the request as idempotent on the shared Request base.
            this.IsIdempotent = true;
        }
    }
}
