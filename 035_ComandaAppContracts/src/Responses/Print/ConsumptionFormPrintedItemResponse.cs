namespace ComandaApp.Contracts.Responses.Print;

/// <summary>
/// Item whose consumption form was already printed.
/// </summary>
public class ConsumptionFormPrintedItemResponse
{
    public int OrderItemId { get; set; }
    public string ProductName { get; set; } = string.Empty;
    public decimal Quantity { get; set; }
}
