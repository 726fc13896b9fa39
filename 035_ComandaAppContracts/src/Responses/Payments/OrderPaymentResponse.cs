/*
 * Gathers what a payment screen needs for one order: a processing flag, document types, a summary
 * and the payments already made.
 */
namespace ComandaApp.Contracts.Responses.Payments;

public class OrderPaymentResponse
{
    public int OrderId { get; set; }
    public int? OrderNumber { get; set; }
    public bool IsProcessing { get; set; }
    /// <summary>
    /// Buyer document types the client may pick from.
    /// </summary>
    public List<DocumentTypes> Documents { get; set; } = [];
    public OrderSummaryPayment Summary { get; set; } = new();
    public List<PaymentResponse> Payments { get; set; } = [];
}

public class OrderSummaryPayment
{
    /// <summary>
    /// Every summary value is nullable here, unlike the non-nullable totals in the order summary,
    /// so missing values stay null instead of zero.
    /// </summary>
    public decimal? ItemsValue { get; set; }
    public decimal? ServiceValue { get; set; }
    public decimal? TotalValue { get; set; }
    public decimal? DiscountTotal { get; set; }
    public decimal? TotalPaid { get; set; }
    public decimal? RemainingToPay { get; set; }
    public decimal? CashbackBalance { get; set; }
}
