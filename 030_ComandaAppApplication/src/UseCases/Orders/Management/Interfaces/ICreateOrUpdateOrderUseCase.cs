/*
 * Contract that takes a create-or-update order request plus a client IP string and returns a
 * boolean result.
 */
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Contracts.Responses.Orders;

namespace ComandaApp.Application.UseCases.Orders.Management.Interfaces
{
    public interface ICreateOrUpdateOrderUseCase
    {
        Task<bool> CreateOrder(CreateOrUpdateOrderRequest request, string clientIP);
    }
}
