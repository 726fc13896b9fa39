/*
 * Prices a product line, applying at most one promotion that is active at the server's current
 * time. ApplyPromotionAsync asks GetActivePromotionForProductAsync for the first promotion of the
 * product detail with a live schedule matching today's weekday and time. It maps the promotion's
 * Type text to a PromotionType and dispatches to discount, fixed-price or free-item pricing. No
 * promotion, an unrecognised type or an ineligible free item falls back to normal pricing. Normal,
 * discount and fixed-price unit prices and totals pass through TruncateValue, and promotional unit
 * prices never drop below 0.01.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Repositories.Orders;
using ComandaApp.Domain.Repositories.Promotions;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Application.Common.Aggregates;
using ComandaApp.Application.Common.Extensions;

namespace ComandaApp.Application.Services.Promotions;

public class PromotionService : IPromotionService
{
    private readonly IReadOnlyOrderItemRepository _orderItemRepository;
    private readonly IReadOnlyPromotionRepository _promotionRepository;
    private readonly ISystemRepository _systemRepository;

    public PromotionService(
        IReadOnlyOrderItemRepository orderItemRepository,
        IReadOnlyPromotionRepository promotionRepository,
        ISystemRepository systemRepository)
    {
        _orderItemRepository = orderItemRepository;
        _promotionRepository = promotionRepository;
        _systemRepository = systemRepository;
    }

    /// <summary>
    /// The time comes from _systemRepository.GetServerDateTime, not the local clock. Promotions are
    /// tried in the order the repository returns them, and the first with a matching live schedule
    /// wins. Both bounds are inclusive, so an 18:00–20:00 window still matches at exactly 20:00. A
    /// null or empty result returns null.
    /// </summary>
    public async Task<PromotionProductDetail?> GetActivePromotionForProductAsync(int productDetailId)
    {
        var now = await _systemRepository.GetServerDateTime();
        var promotions = await _promotionRepository.GetActivePromotionsWithScheduleAsync(productDetailId);

        if (promotions == null || !promotions.Any())
            return null;

        // The DayOfWeek cast numbers Sunday as 0 through Saturday as 6, so schedule rows must use
        // the same numbering.
        var currentDayOfWeek = (int)now.DayOfWeek;
        var currentTime = now.TimeOfDay;

        foreach (var promotion in promotions)
        {
            var activeSchedule = promotion.Promotion.PromotionSchedules
                .FirstOrDefault(s => s.DayOfWeek == currentDayOfWeek &&
                                    s.StartTime <= currentTime &&
                                    s.EndTime >= currentTime &&
                                    s.DeleteDate == null);

            if (activeSchedule != null)
                return promotion;
        }

        return null;
    }

    /// <summary>
    /// orderId matters only for free-item promotions, which fall back to normal pricing without a
    /// positive id.
    /// </summary>
    public async Task<ProductCalculationAggregates> ApplyPromotionAsync(
        ProductDetail productDetail,
        decimal quantity,
        int? orderId = null)
    {
        var promotion = await GetActivePromotionForProductAsync(productDetail.Id);

        if (promotion == null)
            return CalculateNormalPrice(productDetail, quantity);

        var promotionType = GetPromotionType(promotion.Type);

        return promotionType switch
        {
            PromotionType.Discount => ApplyDiscountPromotion(productDetail, quantity, promotion),
            PromotionType.FixedPrice => ApplyFixedPricePromotion(productDetail, quantity, promotion),
            PromotionType.FreeItem => ApplyFreeItemPromotion(productDetail, quantity, promotion, orderId),
            _ => CalculateNormalPrice(productDetail, quantity)
        };
    }

    /// <summary>
    /// Truncates the sale price first, then truncates that price times the quantity. A null cost
    /// price is reported as 0.
    /// </summary>
    private static ProductCalculationAggregates CalculateNormalPrice(ProductDetail productDetail, decimal quantity)
    {
        var unitPriceTruncated = productDetail.SalePrice.TruncateValue();
        var totalPrice = (unitPriceTruncated * quantity).TruncateValue();

        return new ProductCalculationAggregates
        {
            ProductDetail = productDetail,
            UnitPrice = unitPriceTruncated,
            CostPrice = productDetail.CostPrice ?? 0,
            TotalPrice = totalPrice,
            HasPromotion = false,
            PromotionId = null,
            PromotionType = null
        };
    }

    /// <summary>
    /// PromotionalValueQuantity is read as a percentage: a 10.00 sale price with 15 gives 10.00 -
    /// 1.50 = 8.50 per unit. A null value means no discount, and 100 or more drops the unit price
    /// to the 0.01 floor. OriginalPrice keeps the untruncated sale price.
    /// </summary>
    private static ProductCalculationAggregates ApplyDiscountPromotion(ProductDetail productDetail, decimal quantity, PromotionProductDetail promotion)
    {
        var originalPrice = productDetail.SalePrice;
        var discountPercentage = promotion.PromotionalValueQuantity ?? 0;

        var discountAmount = originalPrice * (discountPercentage / 100);
        var discountedPrice = originalPrice - discountAmount;

        // Truncar resultado (NÃO ARREDONDAR)
        discountedPrice = discountedPrice.TruncateValue();

        if (discountedPrice <= 0)
            discountedPrice = 0.01m;

        var totalPrice = (discountedPrice * quantity).TruncateValue();

        return new ProductCalculationAggregates
        {
            ProductDetail = productDetail,
            UnitPrice = discountedPrice,
            CostPrice = productDetail.CostPrice ?? 0,
            TotalPrice = totalPrice,
            HasPromotion = true,
            PromotionId = promotion.PromotionId,
            PromotionType = "DESCONTO",
            OriginalPrice = originalPrice,
            DiscountPercentage = discountPercentage
        };
    }

    /// <summary>
    /// PromotionalValueQuantity is the promotional unit price itself, truncated, with a 0.01 floor
    /// when it is null, zero or negative. The sale price is kept only as OriginalPrice.
    /// </summary>
    private static ProductCalculationAggregates ApplyFixedPricePromotion(ProductDetail productDetail, decimal quantity, PromotionProductDetail promotion)
    {
        var fixedPrice = promotion.PromotionalValueQuantity ?? 0;

        // Truncar preco fixo
        fixedPrice = fixedPrice.TruncateValue();

        if (fixedPrice <= 0)
            fixedPrice = 0.01m;

        var totalPrice = (fixedPrice * quantity).TruncateValue();

        return new ProductCalculationAggregates
        {
            ProductDetail = productDetail,
            UnitPrice = fixedPrice,
            CostPrice = productDetail.CostPrice ?? 0,
            TotalPrice = totalPrice,
            HasPromotion = true,
            PromotionId = promotion.PromotionId,
            PromotionType = "VALOR",
            OriginalPrice = productDetail.SalePrice
        };
    }

    /// <summary>
    /// Applies only to whole quantities of at least one on an order with a positive id; anything
    /// else gets normal pricing. The result has a zero total, the untruncated sale price as unit
    /// price, and the required quantity in PromotionQuantityRequired. Nothing here counts what the
    /// order already holds.
    /// </summary>
    private static ProductCalculationAggregates ApplyFreeItemPromotion(ProductDetail productDetail, decimal quantity, PromotionProductDetail promotion, int? orderId)
    {
        // Validar se quantity é inteiro (não pode ser fracionado)
        if (quantity < 1 || quantity != Math.Floor(quantity))
            return CalculateNormalPrice(productDetail, quantity);

        if (!orderId.HasValue || orderId.Value <= 0)
            return CalculateNormalPrice(productDetail, quantity);

        // The cast drops any fraction, so 2.9 becomes 2, and a null value becomes 0.
        var requiredQuantity = (int)(promotion.PromotionalValueQuantity ?? 0);
        var totalPrice = 0.0m; // Produtos "gratuitos" têm valor 0

        return new ProductCalculationAggregates
        {
            ProductDetail = productDetail,
            UnitPrice = productDetail.SalePrice, // Preço original
            CostPrice = productDetail.CostPrice ?? 0,
            TotalPrice = totalPrice, // Valor 0 para produtos "gratuitos"
            HasPromotion = true,
            PromotionId = promotion.PromotionId,
            PromotionType = "ITEM_GRATIS",
            OriginalPrice = productDetail.SalePrice,
            PromotionQuantityRequired = requiredQuantity
        };
    }


    /// <summary>
    /// Blank or unmatched type text maps to None, which ApplyPromotionAsync prices normally.
    /// Matching is done on the upper-cased text, so "desconto" also maps to Discount.
    /// </summary>
    private PromotionType GetPromotionType(string? type)
    {
        if (string.IsNullOrWhiteSpace(type))
            return PromotionType.None;

        return type.ToUpper() switch
        {
            "DESCONTO" => PromotionType.Discount,
            "VALOR" => PromotionType.FixedPrice,
            "ITEM GRÁTIS" => PromotionType.FreeItem,
            _ => PromotionType.None
        };
    }
}
