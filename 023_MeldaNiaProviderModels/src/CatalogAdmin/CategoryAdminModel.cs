using System;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    // Model do item dentro do envelope `{ items: [...] }` do BatchUpsertCategoryResponse.
    public class CategoryAdminModel
    {
        /// <summary>
        /// The stored category.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// This is the point-of-sale id. 0 can also mean it was absent from the body.
        /// </summary>
        public int ExternalId { get; set; }

        public string Name { get; set; }

        public int SortIndex { get; set; }

        public DateTime? UpdatedAt { get; set; }
    }
}
