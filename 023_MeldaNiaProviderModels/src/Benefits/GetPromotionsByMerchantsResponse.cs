/*
 * Reply with promotions across merchants, each entry carrying the merchant id and name, product
 * name, sale and promo prices, and an image URL.
 */
using Consumer.Providers.Application.Models;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Benefits
{
    public class GetPromotionsByMerchantsResponse : Response
    {
        /// <summary>
        /// Starts as an empty list, so a reply without items can be iterated without a null check.
        /// </summary>
        public List<MarketplacePromotionViewModel> Items { get; set; } = new List<MarketplacePromotionViewModel>();
    }

    public class MarketplacePromotionViewModel
    {
        public string Id { get; set; }
        public string MerchantId { get; set; }
        public string MerchantName { get; set; }
        public string Name { get; set; }
        public decimal SalePrice { get; set; }
        public decimal PromoPrice { get; set; }
        public string ImageUrl { get; set; }
    }
}
