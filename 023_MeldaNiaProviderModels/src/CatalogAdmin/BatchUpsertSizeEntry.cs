/*
 * Carries one size for a batch upsert request. Every field may be null, so any of them can be left
 * unset.
 */
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public class BatchUpsertSizeEntry
    {
        public Guid? Id { get; set; }

        public string Name { get; set; }

        public string Acronym { get; set; }

        public Guid? SizeTypeId { get; set; }

        public int? MaxQtyParts { get; set; }

        public int? ExternalId { get; set; }
    }
}
