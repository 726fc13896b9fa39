/*
 * Lists the orders found on one table, each with its number, optional total, opening time and user
 * name.
 */
namespace ComandaApp.Contracts.Responses.Orders;

public class OrderSameTableResponse
{
    public List<OrderSameTableItem> Orders { get; set; } = [];
}

public class OrderSameTableItem
{
    public int OrderId { get; set; }
    public int Number { get; set; }
    public decimal? TotalAmount { get; set; }
    public DateTime OpenedAt { get; set; }
    public string UserName { get; set; } = string.Empty;
}
