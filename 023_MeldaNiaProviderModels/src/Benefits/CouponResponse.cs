/*
 * Carries the same coupon fields as Coupon, member for member, but derives from the shared
 * Response type so a coupon can come back as an API reply. The nested schedules and items reuse
 * CouponSchedule and CouponItem.
 */
using Consumer.Providers.Application.Models;
using System;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Benefits
{
    public class CouponResponse : Response
    {
        public long Id { get; set; }
        public int ExternalId { get; set; }
        public string Name { get; set; }
        public DateTime StartsAt { get; set; }
        public DateTime EndsAt { get; set; }
        public bool Enabled { get; set; }
        public bool OnlyFirstPurchase { get; set; }
        public decimal? MinimumOrderPrice { get; set; }
        public int? GeneralQtyLimit { get; set; }
        public int? CustomerQtyLimit { get; set; }
        public decimal Value { get; set; }
        public string Description { get; set; }
        public bool Hidden { get; set; }
        public string DiscountType { get; set; }
        public string ApplyType { get; set; }
        /// <summary>
        /// Both lists stay null unless a caller or deserializer assigns them.
        /// </summary>
        public IList<CouponSchedule> Schedules { get; set; }
        public IList<CouponItem> Items { get; set; }
    }
}
