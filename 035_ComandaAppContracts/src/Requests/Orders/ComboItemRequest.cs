/*
 * Describes one product chosen for a combo entry identified by ComboItemId, with its own quantity,
 * note and complements.
 */
namespace ComandaApp.Contracts.Requests.Orders;

public class ComboItemRequest
{
    public int ComboItemId { get; set; }
    public int ProductId { get; set; }
    public int ProductDetailId { get; set; }
    public int Quantity { get; set; } = 1;
    public string? FreeObservation { get; set; }
    public List<ComplementCommonRequest> Complements { get; set; } = new();
}
