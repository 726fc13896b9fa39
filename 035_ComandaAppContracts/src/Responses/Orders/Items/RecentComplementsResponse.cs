/*
 * Pairs a product name with a decimal quantity, so fractional amounts fit.
 */
namespace ComandaApp.Contracts.Responses.Orders.Items;

public class RecentComplementsResponse
{
    public string ProductName { get; set; } = string.Empty;
    public decimal Quantity { get; set; }
}
