/*
 * Returns the recent-items list for the logged-in user by fetching the user and passing it to the
 * recent-items service.
 */
using ComandaApp.Application.Services.Orders.RecentItems;
using ComandaApp.Contracts.Responses.Orders.Items;
using ComandaApp.Domain.Security.UserLogged;

namespace ComandaApp.Application.UseCases.Orders.Management.RecentItems;

public class GetRecentItemsUseCase : IGetRecentItemsUseCase
{
    private readonly ILoggedUser _loggedUser;
    private readonly IRecentItemsService _recentItems;

    public GetRecentItemsUseCase(ILoggedUser loggedUser, IRecentItemsService recentItems)
    {
        _loggedUser = loggedUser;
        _recentItems = recentItems;
    }

    public async Task<List<RecentItemsResponse>> Execute()
    {
        var user = await _loggedUser.Get();

        // The service result is returned as is, with no filtering or error handling here.
        return await _recentItems.RecentItems(user);
    }
}
