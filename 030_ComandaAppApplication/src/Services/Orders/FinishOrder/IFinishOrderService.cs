/*
 * Declares how an order is finished for a user from a request, with the async result carrying
 * reward data as a RewardsOrderResponse.
 */
using ComandaApp.Contracts.Requests.Orders;
using ComandaApp.Contracts.Responses.Orders.Reward;
using ComandaApp.Domain.Entities;

namespace ComandaApp.Application.Services.Orders.FinishOrder;

public interface IFinishOrderService
{
    Task<RewardsOrderResponse> FinishOrder(
        FinishOrderRequest request,
        Domain.Entities.User user);
}
