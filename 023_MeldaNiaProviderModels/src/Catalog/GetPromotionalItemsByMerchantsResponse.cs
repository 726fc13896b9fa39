/*
 * Promotional items across merchants. Each MerchantItemPromotionViewModel carries string merchant
 * and item ids, a name, a description, a sale price and a small image URL.
 */
using System.Collections.Generic;
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Catalog
{
    public class GetPromotionalItemsByMerchantsResponse : Response
    {
        /// <summary>
        /// Begins as an empty list, so an unassigned response exposes no items instead of null.
        /// </summary>
        public List<MerchantItemPromotionViewModel> Items { get; set; } = new List<MerchantItemPromotionViewModel>();
    }

    public class MerchantItemPromotionViewModel
    {
        public string MerchantId { get; set; }
        public string ItemId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public decimal SalePrice { get; set; }
        public string SmallImageUrl { get; set; }
    }
}
