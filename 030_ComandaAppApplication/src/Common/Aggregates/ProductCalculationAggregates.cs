/*
 * Holds the priced result for one product detail: unit, cost and total prices plus promotion data,
 * namely its id, type, original price, discount percentage, free-item flag, required quantity,
 * promotion value, an optional wizard option id and whether the promotion was applied.
 */
using ComandaApp.Domain.Entities;

namespace ComandaApp.Application.Common.Aggregates;

public class ProductCalculationAggregates
{
    public ProductDetail ProductDetail { get; set; } = null!;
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
    public decimal? PromotionValue { get; set; }
    public int? WizardOptionId { get; set; }
    public bool IsPromotionApplied { get; set; }
}
