/*
 * Carries one size type for a batch upsert request. All of its fields may be null.
 */
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public class BatchUpsertSizeTypeEntry
    {
        public Guid? Id { get; set; }

        public string Name { get; set; }

        public int? ExternalId { get; set; }
    }
}
