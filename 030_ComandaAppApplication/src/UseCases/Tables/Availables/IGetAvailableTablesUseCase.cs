/*
 * Returns the available tables response and takes no parameters.
 */
using ComandaApp.Contracts.Responses.Tables;

namespace ComandaApp.Application.UseCases.Tables.Availables;

public interface IGetAvailableTablesUseCase
{
    Task<AvailableTablesResponse> Execute();
}
