/*
 * Fetches the orders that share a table, looked up from one order's id.
 */
using ComandaApp.Contracts.Responses.Orders;

namespace ComandaApp.Application.UseCases.Orders.SameTable;

public interface IGetOrdersSameTableUseCase
{
    Task<OrderSameTableResponse> Execute(int orderId);
}
