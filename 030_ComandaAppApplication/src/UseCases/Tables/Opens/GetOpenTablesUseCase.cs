/*
 * Returns all open tables alongside those whose UserId matches the logged-in user, with both
 * counts and the configured default option.
 */
using ComandaApp.Application.Services.Tables;
using ComandaApp.Contracts.Responses.Tables;
using ComandaApp.Domain.Security.UserLogged;

namespace ComandaApp.Application.UseCases.Tables.Opens;

public class GetOpenTablesUseCase : IGetOpenTablesUseCase
{
    private readonly ITableService _tableService;
    private readonly ILoggedUser _loggedUser;

    public GetOpenTablesUseCase(ITableService tableService, ILoggedUser loggedUser)
    {
        _tableService = tableService;
        _loggedUser = loggedUser;
    }

    public async Task<OpenTablesResponse> Execute()
    {
        var loggedUser = await _loggedUser.Get();

        var allOpenTables = await _tableService.GetAllOpenTables();
        var (_, defaultOption) = await _tableService.GetConfig();

        // Grouping by the boolean splits the tables by owner match. Indexing a lookup with a
        // missing key gives an empty sequence, so a user with no open tables gets an empty list
        // instead of an error.
        var myOpenTablesResults = allOpenTables.ToLookup(t => t.UserId == loggedUser.Id);
        var myOpenTables = myOpenTablesResults[true].ToList();

        return new OpenTablesResponse
        {
            AllOpenTables = allOpenTables,
            MyOpenTables = myOpenTables,
            TotalOpenTables = allOpenTables.Count,
            TotalMyTables = myOpenTables.Count,
            DefaultOption = defaultOption
        };
    }
}
