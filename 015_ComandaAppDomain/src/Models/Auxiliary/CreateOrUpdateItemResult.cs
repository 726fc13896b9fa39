/*
 * Counts processed and failed items, with a message list that starts empty rather than null.
 */
namespace ComandaApp.Domain.Models.Auxiliary;

public class CreateOrUpdateItemResult
{
    public int ProcessedItemsCount { get; set; }
    public int FailedItemsCount { get; set; }
    public List<string> FailureMessages { get; set; } = [];
}
