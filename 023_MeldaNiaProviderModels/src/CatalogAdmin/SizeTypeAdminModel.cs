/*
 * Describes a size type as the admin API returns it, used by BatchUpsertSizeTypeResponse.
 */
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public class SizeTypeAdminModel
    {
        public Guid Id { get; set; }

        public int ExternalId { get; set; }

        public string Name { get; set; }

        public bool Deleted { get; set; }

        public DateTime? UpdatedAt { get; set; }
    }
}
