/*
 * Lists free tables by numbering them from 1 to the configured total and dropping any that are
 * blocked or in use. The default option comes from the same config.
 */
using ComandaApp.Application.Services.Tables;
using ComandaApp.Contracts.Responses.Tables;
using ComandaApp.Domain.Enums;

namespace ComandaApp.Application.UseCases.Tables.Availables;

public class GetAvailableTablesUseCase : IGetAvailableTablesUseCase
{
    private readonly ITableService _tableService;

    public GetAvailableTablesUseCase(ITableService tableService)
    {
        _tableService = tableService;
    }

    public async Task<AvailableTablesResponse> Execute()
    {
        var (total, defaultOption) = await _tableService.GetConfig();

        var blockedTables = await _tableService.GetBlockedTables();
        var usedTables = await _tableService.GetTablesInUse();

        var response = new AvailableTablesResponse();

        // For example, a total of 10 with table 3 blocked and tables 5 and 7 in use gives 1, 2, 4,
        // 6, 8, 9 and 10, with TotalCount 7. A total of zero or less gives an empty list.
        for (int tableNumber = 1; tableNumber <= total; tableNumber++)
        {
            if (!blockedTables.Contains(tableNumber) && !usedTables.Contains(tableNumber))
            {
                response.Tables.Add(new AvailableTableResponse
                {
                    Number = tableNumber,
                    Status = TableStatus.Available.ToString()
                });
            }
        }

        response.DefaultOption = defaultOption;
        response.TotalCount = response.Tables.Count;

        return response;
    }
}
