/*
 * Carries one category for a batch upsert request. All four fields accept null, so any of them may
 * be left unset.
 */
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public class BatchUpsertCategoryEntry
    {
        public Guid? Id { get; set; }

        public string Name { get; set; }

        public int? SortIndex { get; set; }

        public int? ExternalId { get; set; }
    }
}
