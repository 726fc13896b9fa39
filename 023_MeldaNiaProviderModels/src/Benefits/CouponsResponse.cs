/*
 * Reply listing one merchant's coupons, identified by MerchantId, as full Coupon entries.
 */
using Consumer.Providers.Application.Models;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Benefits
{
    public class CouponsResponse : Response
    {
        public string MerchantId { get; set; }
        public IList<Coupon> Coupons { get; set; }
    }
}
