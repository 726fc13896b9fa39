/*
 * Carries one option entry for a batch upsert request. All fields are nullable, so any of them may
 * be omitted.
 */
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public class BatchUpsertItemOptionGroupEntry
    {
        public Guid? Id { get; set; }

        public Guid? ItemGroupId { get; set; }

        public Guid? ItemId { get; set; }

        public decimal? Quantity { get; set; }

        public decimal? Price { get; set; }

        public string AnswerForCustomer { get; set; }

        public string AnswerForMerchant { get; set; }

        /// <summary>
        /// MinQty, MaxQty and MultipleOf are decimals, so fractional steps such as 0.5 can be
        /// expressed.
        /// </summary>
        public decimal? MinQty { get; set; }

        public decimal? MaxQty { get; set; }

        public decimal? MultipleOf { get; set; }

        public decimal? PromoPrice { get; set; }

        public string Description { get; set; }

        public int? SortIndex { get; set; }

        public int? OptionExternalId { get; set; }
    }
}
