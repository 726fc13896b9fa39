namespace ComandaApp.Contracts.Requests.Orders;

/// <summary>
/// Request for creating or updating an order.
/// </summary>
public class CreateOrderRequest
{
    /// <summary>
    /// ID of the existing order to update.
    /// </summary>
    public int OrderId { get; set; }
    /// <summary>
    /// Separate from the optional TableNumber below; both are sent together.
    /// </summary>
    public int NumberTable { get; set; }
    /// <summary>
    /// ID do cliente associado ao pedido (opcional).
    /// </summary>
    public int? ClientContactId { get; set; }
    /// <summary>
    /// Observação do pedido (opcional).
    /// </summary>
    public string? Observation { get; set; }
    /// <summary>
    /// Número da mesa para exibição (opcional).
    /// </summary>
    public int? TableNumber { get; set; }
    /// <summary>
    /// Quantidade de pessoas.
    /// </summary>
    public int PeopleQuantity { get; set; } = 1;
    /// <summary>
    /// Each item may carry complements, child items, custom flavours or combo items.
    /// </summary>
    public List<OrderItemRequest> Items { get; set; } = new();
}
