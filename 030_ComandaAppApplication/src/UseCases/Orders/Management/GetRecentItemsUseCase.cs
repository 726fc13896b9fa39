/*
 * Returns recent items for the logged user. The user is resolved, the order service is asked for
 * that user's recent items, and the result is mapped to a list of RecentItemsResponse.
 */
using ComandaApp.Application.Mapper;
using ComandaApp.Domain.Security.UserLogged;
using ComandaApp.Domain.Services.Orders.Interfaces;
using ComandaApp.Application.UseCases.Orders.Management.Interfaces;
using ComandaApp.Contracts.Responses.Orders.Items;

namespace ComandaApp.Application.UseCases.Orders.Management;

public class GetRecentItemsUseCase : IGetRecentItemsUseCase
{
    private readonly ILoggedUser _loggedUser;
    private readonly IOrderService _orderService;

    public GetRecentItemsUseCase(IOrderService orderService, ILoggedUser loggedUser)
    {
        _orderService = orderService;
        _loggedUser = loggedUser;
    }

    public async Task<List<RecentItemsResponse>> RecentItems()
    {
        var loggedUser = await _loggedUser.Get();
        // No filtering or checks happen here, so which items come back depends wholly on the
        // service.
        var items = await _orderService.RecentItems(loggedUser);
        return items.ToResponse();
    }
}
