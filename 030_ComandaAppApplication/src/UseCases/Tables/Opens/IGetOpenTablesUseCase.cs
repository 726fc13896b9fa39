/*
 * Returns the open tables response and takes no parameters.
 */
using ComandaApp.Contracts.Responses.Tables;

namespace ComandaApp.Application.UseCases.Tables.Opens;

public interface IGetOpenTablesUseCase
{
    Task<OpenTablesResponse> Execute();
}
