/*
 * Describes one child item nested under an order item, tied to a question and option, with its own
 * nested complements.
 */
namespace ComandaApp.Contracts.Requests.Orders;

public class ChildItemRequest
{
    public int ProductId { get; set; }
    public int ProductDetailId { get; set; }
    /// <summary>
    /// Defaults to one when the field is omitted.
    /// </summary>
    public int Quantity { get; set; } = 1;
    public int QuestionId { get; set; }
    public int OptionId { get; set; }
    public string? FreeObservation { get; set; }
    public List<ComplementCommonRequest> ComplementChildren { get; set; } = new();
}
