namespace ComandaApp.Contracts.Responses.Print;

/// <summary>
/// Carries one order's print text with a success flag and print width.
/// </summary>
public class OrderPrintTextResponse
{
    public bool Success { get; set; }
    public int PrintWidth { get; set; }
    public string PrintContent { get; set; } = string.Empty;
}
