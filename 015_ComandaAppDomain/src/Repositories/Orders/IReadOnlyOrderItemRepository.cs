using ComandaApp.Domain.Entities;

namespace ComandaApp.Domain.Repositories.Orders;

/// <summary>
/// Items are always scoped to one order.
/// </summary>
public interface IReadOnlyOrderItemRepository
{
    Task<List<OrderItem>> GetOrderItemsByOrderIdAsync(int orderId);
    Task<List<OrderItem>> GetOrderItemsForPromotionAsync(int orderId, int productDetailId);
}
