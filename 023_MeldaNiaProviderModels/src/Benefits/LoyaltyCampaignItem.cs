/*
 * A product line in a loyalty campaign, with quantity, sale price and optional per-unit points.
 * Items nests child lines of this same type, so lines can form a tree of any depth.
 */
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Benefits
{
    public class LoyaltyCampaignItem
    {
        public long Id { get; set; }
        public long? ParentId { get; set; }
        public string MerchantItemId { get; set; }
        public string ProductType { get; set; }
        public string ProductName { get; set; }
        public int ProductDetailsId { get; set; }
        public decimal Quantity { get; set; }
        public decimal SalePrice { get; set; }
        public decimal? UnitPoints { get; set; }
        public long? LoyaltyCampaignId { get; set; }
        public IList<LoyaltyCampaignItem> Items { get; set; }
    }
}
