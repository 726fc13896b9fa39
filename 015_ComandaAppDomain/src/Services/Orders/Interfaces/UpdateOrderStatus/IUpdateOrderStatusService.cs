/*
 * Sets an order's block status, with a flag for whether closing is requested.
 */
using System.Threading.Tasks;

namespace ComandaApp.Domain.Services.Orders.Interfaces.UpdateOrderStatus;
public interface IUpdateOrderStatusService
{
    Task<bool> UpdateBlockStatus(int orderId, bool requestClosing);
}
