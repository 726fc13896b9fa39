/*
 * Describes a size as the admin API returns it, used by BatchUpsertSizeResponse. Only MaxQtyParts
 * and UpdatedAt are nullable value fields.
 */
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public class SizeAdminModel
    {
        public Guid Id { get; set; }

        public int ExternalId { get; set; }

        public string Name { get; set; }

        public string Acronym { get; set; }

        public Guid SizeTypeId { get; set; }

        public int? MaxQtyParts { get; set; }

        public bool Deleted { get; set; }

        public DateTime? UpdatedAt { get; set; }
    }
}
