/*
 * Places one catalog item into a merchant's featured category at a sort position, with creation,
 * update and deletion timestamps.
 */
using System;

namespace MeldaNia.Provider.Models.Catalog
{
    public class MerchantFeaturedItem
    {
        // Primary Keys
        public Guid FeaturedCategoryId { get; set; }
        public Guid ItemId { get; set; }
        public Guid MerchantId { get; set; }

        // Data
        public int SortIndex { get; set; }

        // Control Flags
        public DateTime CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public DateTime? DeletedAt { get; set; }
    }
}
