/*
 * Contract that finishes an order from a request and returns a loyalty result domain model instead
 * of a contract response.
 */
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Domain.Models.Auxiliary;

namespace ComandaApp.Application.UseCases.Orders.Management.Interfaces
{
    public interface IFinishOrderUseCase
    {
        Task<LoyaltyOrderResult> FinishOrder(FinishOrderRequest request);
    }
}
