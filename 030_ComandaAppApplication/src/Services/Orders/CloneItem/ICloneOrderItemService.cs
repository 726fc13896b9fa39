using ComandaApp.Contracts.Requests.Orders;

namespace ComandaApp.Application.Services.Orders.CloneItem;

/// <summary>
/// Produces a request from an existing item instead of adding the item directly.
/// </summary>
public interface ICloneOrderItemService
{
    /// <summary>
    ///     Clones an existing order item into a new order request.
    /// </summary>
    /// <param name="orderId">ID of the order containing the item to clone</param>
    /// <param name="orderItemId">ID of the order item to clone</param>
    /// <returns>A CreateOrderRequest with the cloned item properties</returns>
    Task<CreateOrderRequest> CloneOrderItemAsync(int orderId, int orderItemId);
}
