/*
 * Updates an order's table from a request and returns no value.
 */
using ComandaApp.Contracts.Requests.Orders;

namespace ComandaApp.Application.UseCases.Orders.Management.UpdateTable;

public interface IUpdateOrderTableUseCase
{
    Task Execute(int orderId, UpdateOrderTableRequest request);
}
