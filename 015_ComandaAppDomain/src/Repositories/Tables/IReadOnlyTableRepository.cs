/*
 * Table reads that return blocked and in-use table numbers as ints, and open tables as Order
 * records, optionally with users.
 */
using ComandaApp.Domain.Entities;

namespace ComandaApp.Domain.Repositories.Tables;

public interface IReadOnlyTableRepository
{
    Task<List<int>> GetBlockedTableNumbersAsync();
    Task<List<int>> GetTablesInUseAsync();
    Task<List<Order>> GetAllOpenTablesAsync();
    Task<List<Order>> GetAllOpenTablesWithUsersAsync();
}
