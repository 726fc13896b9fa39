/*
 * Creates and inserts an order from a request and the client IP, returning success as a bool.
 */
using ComandaApp.Contracts.Requests.Orders;

namespace ComandaApp.Application.UseCases.Orders.Management.CreateAndInsert;

public interface ICreateAndInsertUseCase
{
    Task<bool> Execute(CreateOrderRequest request, string clientIP);
}
