/*
 * Splits order handling in two. One interface creates or updates an order from a request and
 * reports success as a bool. The other reads order details for a user, either by order id or by
 * table number.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Models.Requests;
using ComandaApp.Domain.Models.Responses;

namespace ComandaApp.Domain.Services.Orders.Interfaces;

public interface ICreateOrUpdateOrderService
{
    Task<bool> CreateOrderAsync(User user, CreateOrUpdateOrderRequestDto request);
}

public interface IGetDetailsOrderService
{
    Task<OrderDetailsResponseDto> GetDetailsOrder(User user, int orderId);
    Task<OrderDetailsResponseDto> GetDetailsOrderByTableNumber(User user, int tableNumber);
}
