/*
 * Describes one custom flavor of an order item, with a fractional-capable quantity, its own
 * complements and a free-text note.
 */
namespace ComandaApp.Contracts.Requests.Orders;

public class FlavorRequest
{
    public int ProductId { get; set; }
    public int ProductDetailId { get; set; }
    public decimal Quantity { get; set; }
    public List<ComplementCommonRequest> ComplementFlavors { get; set; } = new();
    public string? FreeObservation { get; set; }
}
