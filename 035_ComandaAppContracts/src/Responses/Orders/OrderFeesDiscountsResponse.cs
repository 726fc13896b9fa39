/*
 * Reports an order's value components, service and discount amounts with optional percentages, and
 * flags for whether changes can be applied.
 */
namespace ComandaApp.Contracts.Responses.Orders;

public class OrderFeesDiscountsResponse
{
    public int OrderId { get; set; }
    public int? OrderNumber { get; set; }
    public bool CanApply { get; set; }
    public decimal ItemsValue { get; set; }
    public decimal ServiceBaseValue { get; set; }
    public decimal DeliveryValue { get; set; }
    public decimal IcmsExemptionValue { get; set; }
    public decimal TotalPaid { get; set; }
    public decimal ServiceValue { get; set; }
    /// <summary>
    /// Percentage is nullable alongside a non-null value, so a service charge can exist without a
    /// percentage.
    /// </summary>
    public decimal? ServicePercentage { get; set; }
    public decimal DiscountValue { get; set; }
    public decimal? DiscountPercentage { get; set; }
    public bool CanChargeService { get; set; }
    /// <summary>
    /// Nullable text; a null value here carries no reason.
    /// </summary>
    public string? DiscountBlockedReason { get; set; }
}
