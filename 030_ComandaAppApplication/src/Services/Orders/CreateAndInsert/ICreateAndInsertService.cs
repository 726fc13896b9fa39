/*
 * Declares an async contract that creates an order from a request, the acting user, the client IP,
 * the configuration and a caller-supplied server time, returning an int.
 */
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Domain.Entities;

namespace ComandaApp.Application.Services.Orders.CreateAndInsert;

public interface ICreateAndInsertService
{
    Task<int> CreateNewOrderAsync(
        Domain.Entities.User user,
        CreateOrderRequest request,
        string clientIP,
        Config configuration,
        DateTime serverDateTime);
}
