/*
 * Finishes an order from a request; the reward response is nullable, so callers must handle null.
 */
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Contracts.Responses.Orders.Reward;

namespace ComandaApp.Application.UseCases.Orders.Management.Finish;

public interface IFinishOrderUseCase
{
    Task<RewardsOrderResponse?> Execute(
        FinishOrderRequest request);
}
