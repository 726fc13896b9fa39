/*
 * Builds the list of free tables by numbering tables from 1 up to the configured total and
 * dropping every number that is blocked or in use. The configured default option and the count of
 * free tables are added to the response.
 */
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Services.Tables.Interfaces;
using ComandaApp.Contracts.Responses.Tables;
using ComandaApp.Application.UseCases.Tables.Interfaces;

namespace ComandaApp.Application.UseCases.Tables;

public class GetAvailableTablesUseCase : IGetAvailableTablesUseCase
{
    private readonly ITableService _tableService;

    public GetAvailableTablesUseCase(ITableService tableService)
    {
        _tableService = tableService;
    }

    public async Task<AvailableTablesResponse> GetAvailableTables()
    {
        var (total, defaultOption) = await _tableService.GetConfig();
        var blockedTables = await _tableService.GetBlockedTables();

        var tablesInUse = await _tableService.GetTablesInUse();

        var table = new AvailableTablesResponse() { };
        // With a total of 5, blocked {2} and in use {4}, the response lists 1, 3 and 5 as Free. A
        // total of 0 or less skips the loop and gives an empty list.
        for (var i = 1; i <= total; i++)
        {
            if (!blockedTables.Contains(i) && !tablesInUse.Contains(i))
            {
                table.Tables.Add(new AvailableTableResponse()
                {
                    Number = i,
                    Status = TableStatus.Free.ToString(),
                });
            }
        }

        table.DefaultOption = defaultOption;
        // TotalCount is the number of free tables found, not the configured total.
        table.TotalCount = table.Tables.Count;

        return table;
    }
}
