/*
 * Counts processed and failed items, with a list of error entries.
 */
namespace ComandaApp.Contracts.Responses.Orders;

public class ItemProcessingResponse
{
    public int ProcessedCount { get; set; }
    public int FailedCount { get; set; }
    public List<ItemErrorResponse> Errors { get; set; } = [];
}
