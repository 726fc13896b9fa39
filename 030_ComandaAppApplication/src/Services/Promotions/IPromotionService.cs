/*
 * Declares promotion lookup and pricing for product details, plus the promotion kinds.
 */
using ComandaApp.Application.Common.Aggregates;
using ComandaApp.Domain.Entities;

namespace ComandaApp.Application.Services.Promotions;

public interface IPromotionService
{
    Task<PromotionProductDetail?> GetActivePromotionForProductAsync(int productDetailId);
    /// <summary>
    /// Returns calculation aggregates for the quantity; orderId is optional and defaults to null.
    /// </summary>
    Task<ProductCalculationAggregates> ApplyPromotionAsync(
        ProductDetail productDetail,
        decimal quantity,
        int? orderId = null);
}

/// <summary>
/// None is zero, so a default PromotionType value means no promotion.
/// </summary>
public enum PromotionType
{
    None = 0,
    Discount = 1,
    FixedPrice = 2,
    FreeItem = 3
}
