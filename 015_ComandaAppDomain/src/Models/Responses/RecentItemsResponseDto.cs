/*
 * Shapes one recent-item entry: a string id, an order id, a creation time as text, a table number
 * and closing flags wrap one item detail, which lists its complements. Every nested object and
 * list is created at construction, so a new entry holds empty values instead of nulls.
 */
namespace ComandaApp.Domain.Models.Responses;

public class RecentItemsResponseDto
{
    public string Id { get; set; } = string.Empty;
    public int OrderId { get; set; }
    public string CreatedAt { get; set; } = string.Empty;
    public int TableNumber { get; set; }
    public RecentItemDetailResponseDto Item { get; set; } = new();
    public bool IsClosing { get; set; }
    public bool IsClosed { get; set; }
}

public class RecentItemDetailResponseDto
{
    public int Id { get; set; }
    public string ProductName { get; set; } = string.Empty;
    public decimal Quantity { get; set; }
    public string Observation { get; set; } = string.Empty;
    public List<RecentComplementsResponseDto> Complements { get; set; } = new();
}

public class RecentComplementsResponseDto
{
    public string ProductName { get; set; } = string.Empty;
    public decimal Quantity { get; set; }
}
