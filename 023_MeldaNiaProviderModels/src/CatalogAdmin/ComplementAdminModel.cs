/*
 * Read models for complements. ComplementAdminModel gives a complement with its category, cost and
 * sale prices, a paused flag and a LinkedProductCount. ComplementLinkAdminModel gives one link as
 * option group, item group and product ids, with product and category names and a price. Lists of
 * links arrive through ComplementLinksResponse.
 */
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public class ComplementAdminModel
    {
        public Guid Id { get; set; }

        public int ProductExternalId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public Guid CategoryId { get; set; }

        public string CategoryName { get; set; }

        public decimal CostPrice { get; set; }

        public decimal SalePrice { get; set; }

        public string MeasureUnit { get; set; }

        public bool Paused { get; set; }

        public int LinkedProductCount { get; set; }

        public DateTime? UpdatedAt { get; set; }
    }

    /// <summary>
    /// Every field here is non-nullable, so a value missing from the JSON stays Guid.Empty or 0.
    /// </summary>
    public class ComplementLinkAdminModel
    {
        public Guid ItemOptionGroupId { get; set; }

        public Guid ItemGroupId { get; set; }

        public Guid ProductId { get; set; }

        public string ProductName { get; set; }

        public Guid ProductCategoryId { get; set; }

        public string ProductCategoryName { get; set; }

        public decimal Price { get; set; }
    }
}
