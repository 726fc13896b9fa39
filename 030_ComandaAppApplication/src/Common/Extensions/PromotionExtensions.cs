/*
 * Applies a promotion to a price and turns a product detail's promotion link into a
 * PromotionAggregate. A link yields an aggregate only when one of the promotion's schedules covers
 * the current local weekday and time of day.
 */
using ComandaApp.Application.Common.Aggregates;
using ComandaApp.Domain.Entities;

namespace ComandaApp.Application.Common.Extensions;

public static class PromotionExtensions
{
    /// <summary>
    /// "Desconto" treats PriceOrDiscount as a percentage, so 50 with 10 gives 45; "Valor" replaces
    /// the price outright; any other type, a null promotion or an inactive promotion keeps the
    /// original price.
    /// </summary>
    public static decimal CalculatePromotionalPrice(this decimal originalPrice, PromotionAggregate? promotion)
    {
        if (promotion == null || !promotion.IsPromo) return originalPrice;

        return promotion.PromoType switch
        {
            "Desconto" => originalPrice - originalPrice * promotion.PriceOrDiscount / 100m,
            "Valor" => promotion.PriceOrDiscount,
            _ => originalPrice
        };
    }


    public static PromotionAggregate? MapperPromotion(this PromotionProductDetail? promotionProductDetail)
    {
        if (promotionProductDetail?.Promotion == null)
            return null;

        var promotion = promotionProductDetail.Promotion;
        // Uses the local clock, so schedules are matched against the machine's local time.
        var now = DateTime.Now;

        // Verifica se a promoção está ativa no momento
        if (!IsPromotionValidNow(promotion, now))
            return null;

        return new PromotionAggregate
        {
            IsPromo = true,
            PriceOrDiscount = promotionProductDetail.PromotionalValueQuantity.GetValueOrDefault(),
            PromoType = promotionProductDetail.Type ?? string.Empty
        };
    }

    /// <summary>
    /// A promotion with no schedules is never valid. DayOfWeek casts to 0 for Sunday through 6 for
    /// Saturday, and both time bounds are inclusive.
    /// </summary>
    private static bool IsPromotionValidNow(Promotion promotion, DateTime now)
    {
        if (promotion.PromotionSchedules == null || promotion.PromotionSchedules.Count == 0)
            return false;

        var currentDayOfWeek = (int)now.DayOfWeek;
        var currentTime = now.TimeOfDay;

        // Verifica se há algum cronograma que corresponde ao dia e horário atual
        return promotion.PromotionSchedules.Any(schedule =>
            schedule.DayOfWeek == currentDayOfWeek &&
            currentTime >= schedule.StartTime &&
            currentTime <= schedule.EndTime);
    }
}
