/*
 * Describes an option as the admin API returns it, used by BatchUpsertItemOptionGroupResponse.
 * Price, MinQty, MaxQty and MultipleOf are non-nullable decimals here, so absent values read 0.
 * ItemId, Quantity, OptionExternalId, PromoPrice and UpdatedAt may be null.
 */
using System;

namespace MeldaNia.Provider.Models.CatalogAdmin
{
    public class ItemOptionGroupAdminModel
    {
        public Guid Id { get; set; }

        public Guid ItemGroupId { get; set; }

        public Guid? ItemId { get; set; }

        public decimal? Quantity { get; set; }

        public decimal Price { get; set; }

        public int? OptionExternalId { get; set; }

        public string AnswerForCustomer { get; set; }

        public string AnswerForMerchant { get; set; }

        public decimal MinQty { get; set; }

        public decimal MaxQty { get; set; }

        public decimal MultipleOf { get; set; }

        public decimal? PromoPrice { get; set; }

        public string Description { get; set; }

        public int SortIndex { get; set; }

        public bool Deleted { get; set; }

        public DateTime? UpdatedAt { get; set; }
    }
}
