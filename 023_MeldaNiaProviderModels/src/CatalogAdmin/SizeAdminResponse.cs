/*
 * Admin record of one size. It holds Guid and integer external ids, a name, an acronym, the owning
 * size type, an optional maximum part count, a deleted flag and the last update time.
 */
using System;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public class SizeAdminResponse : Response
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
