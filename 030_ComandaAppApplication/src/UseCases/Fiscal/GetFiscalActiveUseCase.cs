/*
 * Reads the fiscal configuration from the system configuration service and maps it to a response
 * with FiscalMapper. The declared result may be null.
 */
using System.Threading.Tasks;
using ComandaApp.Application.Mapper.Responses;
using ComandaApp.Application.Services.Base.Interfaces;
using ComandaApp.Contracts.Responses.Fiscal;

namespace ComandaApp.Application.UseCases.Fiscal;

public class GetFiscalActiveUseCase : IGetFiscalActiveUseCase
{
    private readonly ISystemConfigurationService _systemConfiguration;

    public GetFiscalActiveUseCase(ISystemConfigurationService systemConfiguration)
    {
        _systemConfiguration = systemConfiguration;
    }

    public async Task<FiscalConfigurationResponse?> GetFiscalActive()
    {
        var configuration = await _systemConfiguration.GetFiscalConfigurationAsync();
        return FiscalMapper.ToResponse(configuration);
    }
}
