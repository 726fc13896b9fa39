/*
 * Fetches order details for a user either by order id or by table number, and both paths return
 * the same response type.
 */
using ComandaApp.Contracts.Responses.Orders.Items;
using ComandaApp.Domain.Entities;

namespace ComandaApp.Application.Services.Orders.GetDetails;

public interface IGetDetailsOrderService
{
    Task<OrderDetailsResponse> GetDetailsOrder(Domain.Entities.User user, int orderId);
    Task<OrderDetailsResponse> GetDetailsOrderByTableNumber(Domain.Entities.User user, int tableNumber);
}
