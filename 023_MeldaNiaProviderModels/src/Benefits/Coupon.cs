/*
 * Holds one discount coupon: its validity window, enabled and hidden flags, first-purchase rule,
 * optional order minimum and usage caps, the discount value with its type and apply strings, and
 * nested weekly schedules and linked items. It has no behaviour, since every member is a plain
 * auto-property.
 */
using System;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Benefits
{
    public class Coupon
    {
        public long Id { get; set; } //Campo obrigatório. Chave primária.
        public int ExternalId { get; set; } //Campo obrigatório.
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
        /// Schedules and Items start as null, because nothing in this class creates the lists.
        /// </summary>
        public IList<CouponSchedule> Schedules { get; set; }
        public IList<CouponItem> Items { get; set; }
    }
}
