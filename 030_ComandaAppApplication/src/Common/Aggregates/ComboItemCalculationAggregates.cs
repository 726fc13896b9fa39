/*
 * Holds the pricing result for one combo entry: the detail sold, unit and cost prices, quantity,
 * item price, complement sum and total, each complement's own calculation, and a free-text note.
 */
using ComandaApp.Domain.Entities;

namespace ComandaApp.Application.Common.Aggregates;

public class ComboItemCalculationAggregates
{
    public int ComboItemId { get; set; }
    public ProductDetail ProductDetail { get; set; } = null!;
    public decimal UnitPrice { get; set; }
    public decimal CostPrice { get; set; }
    public int Quantity { get; set; }
    public decimal ItemPrice { get; set; }
    public decimal ComplementSum { get; set; }
    public decimal TotalPrice { get; set; }
    public List<ProductCalculationAggregates> ComplementCalculations { get; set; } = new();
    public string? FreeObservation { get; set; }
}
