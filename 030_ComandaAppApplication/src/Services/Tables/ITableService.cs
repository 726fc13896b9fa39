/*
 * Declares table queries: a config tuple, blocked and in-use table numbers as int lists, and the
 * open tables.
 */
using ComandaApp.Contracts.Responses.Tables;

namespace ComandaApp.Application.Services.Tables;

public interface ITableService
{
    Task<(int, string)> GetConfig();
    Task<List<int>> GetBlockedTables();
    Task<List<int>> GetTablesInUse();
    Task<List<OpenTableResponse>> GetAllOpenTables();
}
