/*
 * Loads one order's details for the logged user and maps them to a response. A non-positive id
 * becomes a bad-request error and a missing order becomes a not-found error.
 */
using ComandaApp.Application.Mapper;
using ComandaApp.Application.UseCases.Orders.Management.Interfaces;
using ComandaApp.Contracts.Responses.Orders;
using ComandaApp.Domain.Security.UserLogged;
using ComandaApp.Domain.Services.Orders.Interfaces;
using ComandaApp.Exception;

namespace ComandaApp.Application.UseCases.Orders.Management;

public class GetOrderDetailsUseCase : IGetOrderDetailsUseCase
{
    private readonly ILoggedUser _loggedUser;
    private readonly IGetDetailsOrderService _orderService;

    public GetOrderDetailsUseCase(ILoggedUser loggedUser, IGetDetailsOrderService orderService)
    {
        _loggedUser = loggedUser;
        _orderService = orderService;
    }

    public async Task<OrderDetailsResponse> GetDetails(int orderId)
    {
        // Zero and negative ids are rejected before the user is fetched or the service is queried.
        if (orderId <= 0)
            throw ConsumerException.BadRequest(ResourceErrorMessages.ORDER_ID_REQUIRED);

        var user = await _loggedUser.Get();

        var order = await _orderService.GetDetailsOrder(user, orderId);

        // A null from the service becomes a not-found error here. GetOrderDetailsByTableUseCase,
        // by contrast, returns an empty response in that case.
        if (order is null)
            throw ConsumerException.NotFound(ResourceErrorMessages.ORDER_NOT_FOUND);

        return order.ToResponse();
    }
}
