/*
 * Updates an order's fees and discounts from a request and returns no value.
 */
using ComandaApp.Contracts.Requests.Orders;

namespace ComandaApp.Application.UseCases.Orders.Management.FeesDiscounts;

public interface IUpdateOrderFeesDiscountsUseCase
{
    Task Execute(int orderId, UpdateOrderFeesDiscountsRequest request);
}
