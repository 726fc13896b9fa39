/*
 * Request payload for an order: table number, people count, optional client contact, observation
 * and item list.
 */
namespace ComandaApp.Contracts.Requests.Orders;

public class CreateOrUpdateOrderRequest
{
    public int OrderId { get; set; }
    public int NumberTable { get; set; }
    /// <summary>
    /// Defaults to one person when the sender leaves it unset.
    /// </summary>
    public int PeopleQuantity { get; set; } = 1;
    public int? ClientContactId { get; set; }
    public string Observation { get; set; }
    public List<OrderItemRequest> Items { get; set; } = new List<OrderItemRequest>();
}
