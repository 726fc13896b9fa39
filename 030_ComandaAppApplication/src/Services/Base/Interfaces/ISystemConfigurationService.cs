/*
 * Loads the fiscal configuration aggregate and the tip configuration aggregate asynchronously.
 */
using ComandaApp.Domain.Models.Aggregates;

namespace ComandaApp.Application.Services.Base.Interfaces
{
    public interface ISystemConfigurationService
    {
        Task<FiscalConfigurationAggregates> GetFiscalConfigurationAsync();
        Task<TipConfigurationAggregates> GetTipConfigurationAsync();
    }
}
