/*
 * Contract returning the details of one order, found by its order id.
 */
using ComandaApp.Contracts.Responses.Orders;

namespace ComandaApp.Application.UseCases.Orders.Management.Interfaces
{
    public interface IGetOrderDetailsUseCase
    {
        Task<OrderDetailsResponse> GetDetails(int orderId);
    }
}
