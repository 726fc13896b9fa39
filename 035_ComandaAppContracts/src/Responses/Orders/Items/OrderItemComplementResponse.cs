namespace ComandaApp.Contracts.Responses.Orders.Items;

/// <summary>
/// Complement (item type 2) listed flat under its parent item.
/// </summary>
public class OrderItemComplementResponse
{
    public int ProductId { get; set; }
    public int ProductDetailId { get; set; }
    public string ProductName { get; set; } = string.Empty;
    public decimal? Quantity { get; set; }
    public decimal? UnitPrice { get; set; }
    public decimal TotalPrice { get; set; }
}
