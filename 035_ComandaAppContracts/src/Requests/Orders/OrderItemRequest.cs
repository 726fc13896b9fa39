/*
 * Top-level order line: a product with direct complements plus optional nested child items, custom
 * flavors and combo selections, every list defaulting to empty rather than null.
 */
namespace ComandaApp.Contracts.Requests.Orders;

public class OrderItemRequest
{
    public int ProductId { get; set; }
    public int ProductDetailId { get; set; }
    public decimal Quantity { get; set; }
    public List<ComplementRequest> Complements { get; set; } = new();
    public string Name { get; set; } = string.Empty;
    public List<ChildItemRequest> ChildItems { get; set; } = new();
    public List<FlavorRequest> CustomFlavors { get; set; } = new();
    public List<ComboItemRequest> ComboItems { get; set; } = new();
    public int? ProductTypeId { get; set; }
    public string? FreeObservation { get; set; }
}
