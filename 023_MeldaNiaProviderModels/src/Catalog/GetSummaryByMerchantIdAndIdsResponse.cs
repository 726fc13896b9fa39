/*
 * Lightweight item summaries with prices, sort position, a photo flag and image URLs.
 * MerchantItemSummary is also the element type nested under each category in
 * GetFeaturedItemsResponse.
 */
using System.Collections.Generic;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Catalog
{
    public class GetSummaryByMerchantIdAndIdsResponse : Response
    {
        public List<MerchantItemSummary> Items { get; set; }
    }

    public class MerchantItemSummary
    {
        public string Id { get; set; }
        public int ItemTypeId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public decimal SalePrice { get; set; }
        public decimal MinPrice { get; set; }
        public int SortIndex { get; set; }
        /// <summary>
        /// HasPhoto and the two image URLs are independent properties, and nothing here derives one
        /// from the other.
        /// </summary>
        public bool HasPhoto { get; set; }

        public string SmallImageUrl { get; set; }
        public string LargeImageUrl { get; set; }
    }
}
