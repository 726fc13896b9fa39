/*
 * Groups an order item with its complement items and decimal totals for quantity and value; Item
 * starts as null! and must be assigned.
 */
using ComandaApp.Domain.Entities;

namespace ComandaApp.Domain.Models.Auxiliary;

public class PrintGroupItemResult
{
    public OrderItem Item { get; set; } = null!;
    public List<OrderItem> Complements { get; set; } = new();
    public decimal TotalQuantity { get; set; }
    public decimal TotalValue { get; set; }
}
