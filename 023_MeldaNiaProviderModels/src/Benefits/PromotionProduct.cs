/*
 * Pairs a product id with a promotional value and an enum that says how the value applies. An
 * unset ValueType reads as Discount.
 */
using System;

namespace MeldaNia.Provider.Models.Benefits
{
    public class PromotionProduct
    {
        public string Id { get; set; }
        public decimal Value { get; set; }
        public PromotionProductValueType ValueType { get; set; }
    }

    public enum PromotionProductValueType
    {
        Discount = 0,
        Value = 1,
        FreeItem = 2
    }
}
