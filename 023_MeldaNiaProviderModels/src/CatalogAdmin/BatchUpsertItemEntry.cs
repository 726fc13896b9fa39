/*
 * Carries one catalog item for a batch upsert request. ItemTypeId is the only non-nullable field,
 * so it is always present and reads 0 when the caller never sets it. Every other field is nullable
 * or a string, so it may be left unset. Prices and costs are decimals, while the product links
 * come both as integer external ids and as a Guid.
 */
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public class BatchUpsertItemEntry
    {
        public Guid? Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public Guid? CategoryId { get; set; }

        public decimal? SalePrice { get; set; }

        public int? SortIndex { get; set; }

        public bool? SellOnline { get; set; }

        public bool? SellLocal { get; set; }

        public int ItemTypeId { get; set; }

        public int? ProductDetailsExternalId { get; set; }

        public int? ProductExternalId { get; set; }

        public Guid? ProductId { get; set; }

        public decimal? CostPrice { get; set; }

        public decimal? MinPrice { get; set; }

        public Guid? SizeId { get; set; }

        public string MeasureUnit { get; set; }

        public bool? InternalOnly { get; set; }
    }
}
