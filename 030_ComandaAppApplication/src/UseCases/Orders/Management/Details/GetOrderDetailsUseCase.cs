/*
 * Returns the details of one order for the logged-in user. A non-positive id is rejected before
 * any lookup, and a null result from the details service becomes a not-found error.
 */
using ComandaApp.Application.Services.Orders.GetDetails;
using ComandaApp.Contracts.Responses.Orders.Items;
using ComandaApp.Domain.Security.UserLogged;
using ComandaApp.Exception;

namespace ComandaApp.Application.UseCases.Orders.Management.Details;

public class GetOrderDetailsUseCase : IGetOrderDetailsUseCase
{
    private readonly ILoggedUser _loggedUser;
    private readonly IGetDetailsOrderService _orderService;

    public GetOrderDetailsUseCase(ILoggedUser loggedUser, IGetDetailsOrderService orderService)
    {
        _loggedUser = loggedUser;
        _orderService = orderService;
    }

    public async Task<OrderDetailsResponse> Execute(int orderId)
    {
        // Zero or negative ids fail here, so neither the user lookup nor the service call runs for
        // them.
        if (orderId <= 0)
        {
            throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_ID_REQUIRED);
        }

        var user = await _loggedUser.Get();

        // The user goes along with the id, and a null answer means no matching order.
        var orderDetails = await _orderService.GetDetailsOrder(user, orderId);

        if (orderDetails == null)
        {
            throw ConsumerException.NotFound(ResourceErrorMessages.ORDER_NOT_FOUND);
        }

        return orderDetails;
    }
}
