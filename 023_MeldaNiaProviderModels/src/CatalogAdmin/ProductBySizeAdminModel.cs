/*
 * Admin view of a product sold in several sizes. It summarizes the product's category, its size
 * type, how many sizes it has and its image.
 */
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public class ProductBySizeAdminModel
    {
        public Guid ProductId { get; set; }
        public Guid CategoryId { get; set; }
        public string CategoryName { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string SizeTypeName { get; set; }
        public int SizeCount { get; set; }
        /// <summary>
        /// The sale price is a min/max pair because the SizeCount sizes can carry different prices,
        /// while cost is a single value.
        /// </summary>
        public decimal MinSalePrice { get; set; }
        public decimal MaxSalePrice { get; set; }
        public decimal CostPrice { get; set; }
        public bool Paused { get; set; }
        public ItemImageAdminModel Image { get; set; }
        public DateTime? UpdatedAt { get; set; }
    }
}
