namespace ComandaApp.Contracts.Responses.Orders;

/// <summary>
/// Why one item of a batch failed; ErrorType is STOCK, VALIDATION or UNEXPECTED.
/// </summary>
public class ItemErrorResponse
{
    public string ItemName { get; set; } = string.Empty;
    public string ErrorMessage { get; set; } = string.Empty;
    public string ErrorType { get; set; } = string.Empty;
    public string? Details { get; set; }
}
