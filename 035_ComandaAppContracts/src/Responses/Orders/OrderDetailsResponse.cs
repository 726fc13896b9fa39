/*
 * Full view of one order: identity, opening and optional close dates, closing-state flags, people
 * count, user names, optional client, line items and a summary, plus flags that enable closure and
 * payment.
 */
using ComandaApp.Contracts.Responses.Orders.Items;

namespace ComandaApp.Contracts.Responses.Orders;

public class OrderDetailsResponse
{
    public int OrderId { get; set; }
    public int? Number { get; set; }
    public DateTime OpeningDate { get; set; }
    public DateTime? CloseDate { get; set; }
    public string Observation { get; set; }
    public bool InClosing { get; set; }
    public bool Close { get; set; }
    public string Tag { get; set; } = string.Empty;
    public int PeopleQuantity { get; set; }
    public string CreatorOrderUserName { get; set; } = string.Empty;
    public string CollaboratorName { get; set; } = string.Empty;
    /// <summary>
    /// Has no default and may be null, unlike the other name strings.
    /// </summary>
    public string ClientName { get; set; }
    public int? ClientId { get; set; }
    public List<OrderItemResponse> Items { get; set; } = new List<OrderItemResponse>();
    /// <summary>
    /// Created up front, so a fresh instance never has a null summary.
    /// </summary>
    public OrderSummaryResponse Summary { get; set; } = new OrderSummaryResponse();
    public bool EnableOrderClosure { get; set; }
    public bool EnablePayment { get; set; }
}
