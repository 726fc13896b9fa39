/*
 * Carries printable consumption forms as text with a print width, and a status with a pending
 * count.
 */
namespace ComandaApp.Contracts.Responses.Print;

public class ConsumptionFormsPrintResponse
{
    public bool Success { get; set; }
    public int PrintWidth { get; set; }
    public List<string> Forms { get; set; } = [];
}

public class ConsumptionFormsStatusResponse
{
    public int PendingCount { get; set; }
    public List<ConsumptionFormPrintedItemResponse> PrintedItems { get; set; } = [];
}
