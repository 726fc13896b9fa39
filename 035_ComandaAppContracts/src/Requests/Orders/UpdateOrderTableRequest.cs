namespace ComandaApp.Contracts.Requests.Orders;

/// <summary>
/// Request to link or unlink (send null) a table number to a commanda order.
/// </summary>
public class UpdateOrderTableRequest
{
    /// <summary>
    /// Null unlinks the table from the order.
    /// </summary>
    public int? TableNumber { get; set; }
}
