/*
 * Contract returning a list of recent-item responses. It takes no parameters.
 */
using ComandaApp.Contracts.Responses.Orders.Items;

namespace ComandaApp.Application.UseCases.Orders.Management.Interfaces
{
    public interface IGetRecentItemsUseCase
    {
        Task<List<RecentItemsResponse>> RecentItems();
    }
}
