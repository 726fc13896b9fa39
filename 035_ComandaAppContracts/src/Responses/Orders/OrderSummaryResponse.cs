/*
 * Holds an order's totals as plain decimals with an IsPaid flag and the payment method entries.
 * Nothing in this type computes or checks the totals.
 */
using ComandaApp.Contracts.Responses.Payments;

namespace ComandaApp.Contracts.Responses.Orders;

public class OrderSummaryResponse
{
    public decimal ItemsValue { get; set; }
    public decimal ServiceValue { get; set; }
    public decimal DiscountTotal { get; set; }
    public decimal TotalValue { get; set; }
    public decimal TotalPaid { get; set; }
    public decimal RemainingToPay { get; set; }
    public bool IsPaid { get; set; }
    public List<PaymentMethodResponse> Payments { get; set; } = [];
}
