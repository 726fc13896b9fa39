/*
 * Flag, value and type of a promotion; PromotionExtensions reads PriceOrDiscount as a percentage
 * for "Desconto" and as the final price for "Valor".
 */
using ComandaApp.Domain.Entities;

namespace ComandaApp.Application.Common.Aggregates;

public class PromotionAggregate
{
    public bool IsPromo { get; set; }
    public decimal PriceOrDiscount { get; set; }
    public string PromoType { get; set; } = string.Empty;
}
