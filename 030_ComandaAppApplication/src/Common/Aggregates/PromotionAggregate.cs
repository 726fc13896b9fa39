using ComandaApp.Domain.Entities;

namespace ComandaApp.Application.Common.Aggregates;

public class PromotionAggregate
{
    public bool IsPromo { get; set; }
    /// <summary>
    /// An int, so fractional promotional values are already truncated when mapped.
    /// </summary>
    public int PriceOrDiscount { get; set; }
    public string PromoType { get; set; } = string.Empty;
}
