namespace ComandaApp.Contracts.Responses.Orders.Items;

/// <summary>
/// Lists recently added items with their order, table and closing flags. Each item nests
/// complements and child items recursively.
/// </summary>
public class RecentItemsResponse
{
    /// <summary>
    /// Id is a string, unlike the integer OrderId.
    /// </summary>
    public string Id { get; set; } = string.Empty;
    public int OrderId { get; set; }
    public int TableNumber { get; set; }
    /// <summary>
    /// CreatedAt is a string, not a DateTime, so its format depends on whoever fills it.
    /// </summary>
    public string CreatedAt { get; set; } = string.Empty;
    public bool IsClosing { get; set; }
    public bool IsClosed { get; set; }
    public RecentItemDetailResponse Item { get; set; } = new();
}

public class RecentItemDetailResponse
{
    public int Id { get; set; }
    public decimal Quantity { get; set; }
    public string ProductName { get; set; } = string.Empty;
    /// <summary>
    /// Observation here is one string, not the free-text-plus-list shape used in order details.
    /// </summary>
    public string Observation { get; set; } = string.Empty;
    public List<RecentComplementResponse> Complements { get; set; } = [];
    public List<RecentChildItemResponse> ChildItems { get; set; } = [];
}

public class RecentChildItemResponse
{
    public decimal Quantity { get; set; }
    public string ProductName { get; set; } = string.Empty;
    public string Observation { get; set; } = string.Empty;
    public List<RecentComplementResponse> Complements { get; set; } = [];
    /// <summary>
    /// Child items nest in the same type without a depth limit.
    /// </summary>
    public List<RecentChildItemResponse> ChildItems { get; set; } = [];
}

public class RecentComplementResponse
{
    public decimal Quantity { get; set; }
    public string ProductName { get; set; } = string.Empty;
}
