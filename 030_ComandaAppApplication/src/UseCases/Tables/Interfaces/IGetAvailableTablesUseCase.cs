/*
 * Contract returning the available tables. It takes no parameters.
 */
using ComandaApp.Contracts.Responses.Tables;

namespace ComandaApp.Application.UseCases.Tables.Interfaces
{
    public interface IGetAvailableTablesUseCase
    {
        Task<AvailableTablesResponse> GetAvailableTables();
    }
}
