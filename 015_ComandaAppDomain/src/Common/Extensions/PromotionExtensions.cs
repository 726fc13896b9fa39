/*
 * Applies a simple promotion to a price and turns a stored promotion row into the PromotionValue
 * that ProductExtensions.CreateBaseProductResponse consumes. Matching here is case-sensitive, and
 * there is no rounding, range check or 0.01 minimum.
 */
using ComandaApp.Domain.Entities;

namespace ComandaApp.Domain.Common.Extensions
{
    public static class PromotionExtensions
    {
        /// <summary>
        /// For example, 20 with "Desconto" 10 gives 18, and "Valor" 12 gives 12. A missing
        /// promotion, IsPromo false or any other type returns the original price.
        /// </summary>
        public static decimal CalculatePromotionalPrice(this decimal originalPrice, PromotionValue? promotion)
        {
            if (promotion == null || !promotion.IsPromo)
                return originalPrice;

            return promotion.PromoType switch
            {
                "Desconto" => originalPrice - originalPrice * promotion.PriceOrDiscount / 100,
                "Valor" => promotion.PriceOrDiscount,
                _ => originalPrice
            };
        }

        /// <summary>
        /// A non-null row always gives IsPromo true. A null value becomes 0 and a null type becomes
        /// empty, and an empty type then keeps the original price in CalculatePromotionalPrice.
        /// </summary>
        public static PromotionValue? MapperPromotion(this PromotionProductDetail promotionProductDetail)
        {
            if (promotionProductDetail != null)
            {
                return new PromotionValue
                {
                    IsPromo = true,
                    PriceOrDiscount = promotionProductDetail.PromotionalValueQuantity ?? 0,
                    PromoType = promotionProductDetail.Type ?? string.Empty
                };
            }

            return null;
        }
    }

    /// <summary>
    /// PriceOrDiscount is a percentage for "Desconto" and the final price for "Valor".
    /// </summary>
    public class PromotionValue
    {
        public bool IsPromo { get; set; }
        public decimal PriceOrDiscount { get; set; }
        public string PromoType { get; set; } = string.Empty;
    }
}
