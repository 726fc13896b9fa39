/*
 * Changes an order's status given whether closing is requested, and returns a boolean.
 */
namespace ComandaApp.Application.Services.Orders.ChangeOrderStatus;

public interface IChangeOrderStatusService
{
    Task<bool> ChangeOrderStatus(int orderId, bool requestClosing);
}
