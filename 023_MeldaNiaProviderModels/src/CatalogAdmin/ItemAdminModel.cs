/*
 * Describes an item as the admin API returns it, and serves as the Data of BatchUpsertItemResponse
 * results. Unlike BatchUpsertItemEntry, most value fields are non-nullable; among them, only
 * ProductId, SizeId and UpdatedAt can be null. A value missing from the JSON therefore stays 0,
 * false or Guid.Empty. It adds Paused and Deleted flags that the entry lacks.
 */
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public class ItemAdminModel
    {
        public Guid Id { get; set; }

        public Guid CategoryId { get; set; }

        public int ProductExternalId { get; set; }

        public int ProductDetailsExternalId { get; set; }

        public Guid? ProductId { get; set; }

        public int ItemTypeId { get; set; }

        public Guid? SizeId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public decimal SalePrice { get; set; }

        public decimal CostPrice { get; set; }

        public decimal MinPrice { get; set; }

        public string MeasureUnit { get; set; }

        public bool InternalOnly { get; set; }

        public int SortIndex { get; set; }

        public bool SellOnline { get; set; }

        public bool SellLocal { get; set; }

        public bool Paused { get; set; }

        public bool Deleted { get; set; }

        public DateTime? UpdatedAt { get; set; }
    }
}
