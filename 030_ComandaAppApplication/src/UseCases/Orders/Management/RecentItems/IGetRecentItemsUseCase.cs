/*
 * Returns the recent items as a list and takes no parameters.
 */
using ComandaApp.Contracts.Responses.Orders.Items;

namespace ComandaApp.Application.UseCases.Orders.Management.RecentItems;

public interface IGetRecentItemsUseCase
{
    Task<List<RecentItemsResponse>> Execute();
}
