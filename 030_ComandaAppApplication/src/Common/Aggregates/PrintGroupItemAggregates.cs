/*
 * Groups an order item for printing with a summed quantity, a summed value and its complement
 * items.
 */
using ComandaApp.Domain.Entities;

namespace ComandaApp.Application.Common.Aggregates;

public class PrintGroupItemAggregates
{
    public OrderItem Item { get; set; } = null!;
    public decimal TotalQuantity { get; set; }
    public decimal TotalValue { get; set; }
    public List<OrderItem> Complements { get; set; } = new();
}
