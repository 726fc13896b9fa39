/*
 * Contract returning the open tables. It takes no parameters.
 */
using ComandaApp.Contracts.Responses.Tables;

namespace ComandaApp.Application.UseCases.Tables.Interfaces
{
    public interface IGetOpenTablesUseCase
    {
        Task<OpenTablesResponse> GetOpenTables();
    }
}
