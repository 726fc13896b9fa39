/*
 * Loads order items in several shapes: all items of an order, those of one product detail for
 * promotion work, and sets for totals and consumption forms. It can also load one item with its
 * relations, the children of a parent item, and an item's wizard option.
 */
using ComandaApp.Domain.Entities;

namespace ComandaApp.Domain.Repositories.Orders;

public interface IReadOnlyOrderItemRepository
{
    Task<List<OrderItem>> GetOrderItemsByOrderIdAsync(int orderId);
    Task<List<OrderItem>> GetOrderItemsForPromotionAsync(int orderId, int productDetailId);
    Task<List<OrderItem>> GetOrderItemsForCalculationAsync(int orderId);
    Task<bool> HasPendingKitchenPrintingAsync(int orderId);
    Task<List<OrderItem>> GetOrderItemsForConsumptionFormAsync(int orderId);
    Task<OrderItem?> GetOrderItemWithAllRelationsAsync(int orderItemId);
    Task<List<OrderItem>> GetChildItemsByParentIdAsync(int parentId);
    Task<OrderItemWizardOption?> GetWizardOptionByItemIdAsync(int orderItemId);
    /// <summary>
    /// Returns a product detail with its combo items, not an order item.
    /// </summary>
    Task<ProductDetail?> GetProductDetailWithComboItemsAsync(int productDetailId);
}
