/*
 * Returns every open table together with the subset belonging to the logged user. All open tables
 * are mapped to responses once, then split by whether their UserId matches the user's Id. Both
 * lists and their counts go into the response.
 */
using ComandaApp.Application.Mapper;
using ComandaApp.Application.UseCases.Tables.Interfaces;
using ComandaApp.Contracts.Responses.Tables;
using ComandaApp.Domain.Security.UserLogged;
using ComandaApp.Domain.Services.Tables.Interfaces;

namespace ComandaApp.Application.UseCases.Tables;

public class GetOpenTablesUseCase : IGetOpenTablesUseCase
{
    private readonly ITableService _tableService;
    private readonly ILoggedUser _loggedUser;

    public GetOpenTablesUseCase(ITableService tableService, ILoggedUser loggedUser)
    {
        _tableService = tableService;
        _loggedUser = loggedUser;
    }

    public async Task<OpenTablesResponse> GetOpenTables()
    {
        var loggedUser = await _loggedUser.Get();
        var allOpenTables = await _tableService.GetAllOpenTables();

        var outputAllOpenTables = allOpenTables.Select(t => t.ToResponse()).ToList();

        // The lookup is keyed by a bool, so it holds at most two groups: this user's tables under
        // true and all others under false.
        var myTables = outputAllOpenTables.ToLookup(t => t.UserId == loggedUser.Id);

        // Indexing a lookup with a key that has no entries yields an empty sequence, so a user
        // with no tables gets an empty list, not an exception.
        var outputMyOpenTables = myTables[true].ToList();


        return new OpenTablesResponse()
        {
            AllOpenTables = outputAllOpenTables,
            MyOpenTables = outputMyOpenTables,
            TotalOpenTables = outputAllOpenTables.Count,
            TotalMyTables = outputMyOpenTables.Count,
        };
    }
}
