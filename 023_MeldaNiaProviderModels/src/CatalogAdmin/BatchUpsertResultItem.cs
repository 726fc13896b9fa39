/*
 * Generic per-entry result of a batch upsert. In the shown responses, T is the admin model of the
 * upserted entity.
 */
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public class BatchUpsertResultItem<T>
    {
        public int Index { get; set; }

        public Guid? Id { get; set; }

        public bool Success { get; set; }

        public string Message { get; set; }

        public T Data { get; set; }
    }
}
