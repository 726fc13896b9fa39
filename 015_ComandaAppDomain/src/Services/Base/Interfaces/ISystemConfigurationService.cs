/*
 * Returns fiscal and tip configuration results, each of which may be null.
 */
using ComandaApp.Domain.Models.Auxiliary;

namespace ComandaApp.Domain.Services.Base.Interfaces;

public interface ISystemConfigurationService
{
    Task<FiscalConfigurationResult?> GetFiscalConfigurationAsync();
    Task<TipConfigurationResult?> GetTipConfigurationAsync();
}
