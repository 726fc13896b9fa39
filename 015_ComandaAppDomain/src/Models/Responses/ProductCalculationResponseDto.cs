/*
 * Returns a computed price for a product detail: unit, cost and total prices, plus promotion data
 * such as the original price, discount percentage, free-item flag and required quantity.
 * ProductDetail has no initializer, so it is null until set.
 */
using ComandaApp.Domain.Entities;

namespace ComandaApp.Domain.Models.Responses;

public class ProductCalculationResponseDto
{
    public ProductDetail ProductDetail { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal CostPrice { get; set; }
        public decimal TotalPrice { get; set; }
        public bool HasPromotion { get; set; }
        public int? PromotionId { get; set; }
        public string? PromotionType { get; set; }
        public decimal? OriginalPrice { get; set; }
        public decimal? DiscountPercentage { get; set; }
        public bool IsFreeItem { get; set; }
        public int PromotionQuantityRequired { get; set; }
}
