/*
 * Gives access to orders by number, id or table, along with order password counters and
 * calculation totals. It also has many targeted updates to single order fields, such as tag, close
 * date, fiscal document, delivery status, table number, values, fees and discount.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Models.Requests;
using ComandaApp.Domain.Models.Responses;

namespace ComandaApp.Domain.Repositories.Orders;

public interface IReadOnlyOrderRepository
{
    Task<Order?> GetOrderByNumberAsync(int number);
    Task<Order?> GetOrderByIdAsync(int idOrder, bool includes = true);
    Task<int> GetOrderPasswordCountAsync(int password);
    Task<int> CheckAvailabilityTableOrCommandsAsync(int number);
    Task<OrderCalculationResponseDto> GetOrderCalculationAsync(int orderId);
    Task UpdateNewOrderPropertiesDataAsync(int orderId, UpdateNewOrderPropertiesRequestDto updateProperties);
    /// <summary>
    /// GetOrderPasswordAsync reads the current OrderPassword, and UpdateCurrentPassword writes it
    /// back.
    /// </summary>
    Task<OrderPassword?> GetOrderPasswordAsync();
    Task UpdateCurrentPassword(OrderPassword orderPassword);
    Task UpdateDateDeleteOrder(int orderId, DateTime serverDateTime);
    Task<List<OrderItem>> ListRecentsItems(int quantityitems, int userContactId);
    Task UpdateOrderFiscalDocumentAsync(int orderId, string documentNumber, short? documentType);
    /// <summary>
    /// validateCurrentTag defaults to false, so the extra check happens only when a caller asks for
    /// it.
    /// </summary>
    Task UpdateOrderTagAsync(int orderId, string newTag, bool validateCurrentTag = false);
    Task UpdateOrderCloseDateAsync(int orderId, DateTime closeDate);
    Task UpdateDeliveryStatusAsync(int orderId, string status);
    /// <summary>
    /// This is the only member here that accepts a CancellationToken.
    /// </summary>
    Task<Order?> GetOpenOrderByTableNumberAsync(int tableNumber, CancellationToken cancellationToken = default);
    Task UpdateOrderValues(Order order);
    Task UpdateOrderTableNumberAsync(int orderId, short? tableNumber);
    Task UpdateOrderFeesAndDiscountAsync(Order order);
    /// <summary>
    /// excludeOrderId leaves one order out of the open orders found on that table.
    /// </summary>
    Task<List<Order>> GetOpenOrdersByTableNumberAsync(int tableNumber, int excludeOrderId);
}
