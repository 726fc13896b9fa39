/*
 * Flat list of featured item summaries for the multi-merchant query, each tagged with its merchant
 * id and carrying a sale price, a sort index and a small image URL.
 */
using System.Collections.Generic;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Catalog
{
    public class GetFeaturedItemsByMerchantsResponse : Response
    {
        /// <summary>
        /// Starts as an empty list, so callers see no items instead of null when the property is
        /// never assigned.
        /// </summary>
        public List<FeaturedItemSummary> Items { get; set; } = new List<FeaturedItemSummary>();
    }

    public class FeaturedItemSummary
    {
        public string Id { get; set; }
        public string MerchantId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public decimal SalePrice { get; set; }
        public int SortIndex { get; set; }
        public string SmallImageUrl { get; set; }
    }
}
