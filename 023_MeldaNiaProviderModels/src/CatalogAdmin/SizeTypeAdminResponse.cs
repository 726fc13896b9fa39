/*
 * Admin record of a size type, with Guid and external ids, a name, a deleted flag and an optional
 * update time.
 */
using System;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public class SizeTypeAdminResponse : Response
    {
        public Guid Id { get; set; }
        public int ExternalId { get; set; }
        public string Name { get; set; }
        public bool Deleted { get; set; }
        public DateTime? UpdatedAt { get; set; }
    }
}
