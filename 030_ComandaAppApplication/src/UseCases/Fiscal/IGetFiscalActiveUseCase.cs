/*
 * Declares a query that returns the fiscal configuration response.
 */
using ComandaApp.Contracts.Responses.Fiscal;

namespace ComandaApp.Application.UseCases.Fiscal;

public interface IGetFiscalActiveUseCase
{
    Task<FiscalConfigurationResponse> GetFiscalActive();
}
