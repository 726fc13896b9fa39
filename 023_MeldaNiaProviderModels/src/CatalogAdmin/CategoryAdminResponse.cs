/*
 * Returns a category as a standalone Response with the same fields as CategoryAdminModel.
 * UpdatedAt is the only nullable value among them.
 */
using System;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public class CategoryAdminResponse : Response
    {
        public Guid Id { get; set; }

        public int ExternalId { get; set; }

        public string Name { get; set; }

        public int SortIndex { get; set; }

        public DateTime? UpdatedAt { get; set; }
    }
}
