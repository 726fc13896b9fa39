/*
 * Table service returning the maximum table number with a type string, the blocked and in-use
 * numbers, and the open tables.
 */
using ComandaApp.Domain.Models.Responses;

namespace ComandaApp.Domain.Services.Tables.Interfaces;

public interface ITableService
{
    Task<(int maxTable, string type)> GetConfig();
    Task<List<int>> GetBlockedTables();
    Task<List<int>> GetTablesInUse();
    Task<List<OpenTableResponseDto>> GetAllOpenTables();
}
