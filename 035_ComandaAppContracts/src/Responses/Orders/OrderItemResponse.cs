using ComandaApp.Contracts.Responses.Orders.Items;

namespace ComandaApp.Contracts.Responses.Orders;

/// <summary>
/// Item line of the order view built from the order details dto; ChildItems nest the same type,
/// so the tree can be deeper than two levels.
/// </summary>
public class OrderItemResponse
{
    public int ProductId { get; set; }
    public int ProductDetailId { get; set; }
    public string ProductName { get; set; } = string.Empty;
    public int ItemType { get; set; }
    public decimal Quantity { get; set; }
    public decimal UnitPrice { get; set; }
    public decimal TotalPrice { get; set; }
    public int CreatorItemUserId { get; set; }
    public string CreatorItemUserName { get; set; } = string.Empty;
    public ItemObservationResponse Observation { get; set; } = new();
    public List<OrderItemComplementResponse> Complements { get; set; } = [];
    public List<OrderItemResponse> ChildItems { get; set; } = [];
}
