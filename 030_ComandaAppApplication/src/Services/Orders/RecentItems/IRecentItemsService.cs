/*
 * Declares an async query that returns a list of recent-item responses for the given user.
 */
using ComandaApp.Contracts.Responses.Orders.Items;
using ComandaApp.Domain.Entities;

namespace ComandaApp.Application.Services.Orders.RecentItems;

public interface IRecentItemsService
{
    Task<List<RecentItemsResponse>> RecentItems(Domain.Entities.User user);
}
