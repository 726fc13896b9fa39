/*
 * Returns a merchant's promotions together with its ShowPromotions flag, on the shared Response
 * base.
 */
using Consumer.Providers.Application.Models;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Benefits
{
    public class PromotionsResponse : Response
    {
        public string MerchantId { get; set; }
        public bool ShowPromotions { get; set; }
        public IEnumerable<Promotion> Promotions { get; set; }
    }
}
