/*
 * Full record of one merchant item. It holds Guid keys next to integer external ids, pricing, sale
 * channels and timestamps, along with the nested category, option groups, item type and size
 * objects.
 */
using System;
using System.Collections.Generic;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Catalog
{
    public class GetMerchantItemResponse : Response
    {
        public Guid Id { get; set; }

        public Guid MerchantId { get; set; }

        /// <summary>
        /// These integer external ids sit beside the Guid keys and read as 0 when the body omits
        /// them.
        /// </summary>
        public int ProductDetailsExternalId { get; set; }

        public int ProductExternalId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public Guid CategoryId { get; set; }

        public int ItemTypeId { get; set; }

        /// <summary>
        /// SizeId is the only nullable foreign key. CategoryId is a plain Guid and reads as
        /// Guid.Empty if absent.
        /// </summary>
        public Guid? SizeId { get; set; }

        public decimal CostPrice { get; set; }

        public decimal SalePrice { get; set; }

        public decimal MinPrice { get; set; }

        public string MeasureUnit { get; set; }

        public bool InternalOnly { get; set; }

        public int SortIndex { get; set; }

        public bool HasPhoto { get; set; }
        
        public bool SellOnline { get; set; }
        
        public bool SellLocal { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime? UpdatedAt { get; set; }

        /// <summary>
        /// UpdatedAt and DeletedAt are nullable. CreatedAt is not, so it reads as DateTime.MinValue
        /// when the body lacks it.
        /// </summary>
        public DateTime? DeletedAt { get; set; }

        public MerchantCategory Category { get; set; }

        public IList<MerchantItemGroup> ItemGroups { get; set; }

        public MerchantItemType ItemType { get; set; }

        public MerchantSize Size { get; set; }
    }
}
