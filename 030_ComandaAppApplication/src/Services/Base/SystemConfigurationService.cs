/*
 * Assembles fiscal and tip settings from the stored NFC-e configuration row and, for fiscal
 * settings, the general system row. A missing row throws a ConfigurationException instead of
 * returning defaults. Integer columns are turned into booleans and enums here, so callers receive
 * typed aggregates rather than raw database values.
 */
using ComandaApp.Application.Services.Base.Interfaces;
using ComandaApp.Domain.Enums;
using ComandaApp.Domain.Models.Aggregates;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Exception;
using ComandaApp.Exception.BaseException.System;

namespace ComandaApp.Application.Services.Base
{
    public class SystemConfigurationService(
        ISystemRepository systemRepository) : ISystemConfigurationService
    {
        private readonly ISystemRepository _systemRepository = systemRepository;

        public async Task<FiscalConfigurationAggregates> GetFiscalConfigurationAsync()
        {
            // Both rows must exist. The NFC-e row is fetched first, so when both are missing the
            // NFC-e error is the one reported.
            var nfceConfiguration = await _systemRepository.GetNfceConfigurationAsync() ?? throw new ConfigurationException(ResourceErrorMessages.INTERNAL_CONFIGURATION_NFCE_NOT_FOUND) ;

            var configurationSystem = await _systemRepository.GetConfigurationSystemAsync() ?? throw new ConfigurationException(ResourceErrorMessages.INTERNAL_CONFIGURATION_SYSTEM_NOT_FOUND);

            // Flag columns count as true only when they equal exactly 1; 0, 2 or any other value
            // reads as false. Enum casts do not check that the number is a defined member.
            return new FiscalConfigurationAggregates
            {
                Active = nfceConfiguration.UseNfce == 1,
                FiscalDocumentModel = (FiscalDocumentModels)nfceConfiguration.FiscalDocumentModel,
                TaxRegime = (TaxRegimes)nfceConfiguration.TaxRegimeId,
                State = configurationSystem.State,
                SaveDocument = nfceConfiguration.SaveCpfCnpjOrder == 1,
                IcmsExemptionCalculationMethod = nfceConfiguration.IcmsExemptionCalculationMethod,
                InitialUseDate = nfceConfiguration.InitialUseDate,
                Environment = (EnvironmentTypes)nfceConfiguration.Environment,
                IssueNfeViaComponent = nfceConfiguration.IssueNfeViaComponent == 1
            };
        }

        /// <summary>
        /// Only the NFC-e row is needed here. Tip output is active only when EnableTipItem equals
        /// 1.
        /// </summary>
        public async Task<TipConfigurationAggregates> GetTipConfigurationAsync()
        {
            var nfceConfiguration = await _systemRepository.GetNfceConfigurationAsync() ?? throw new ConfigurationException(ResourceErrorMessages.INTERNAL_CONFIGURATION_NFCE_NOT_FOUND);

            return new TipConfigurationAggregates
            {
                Active = nfceConfiguration.EnableTipItem == 1,
                TipProductId = nfceConfiguration.TipProductId,
                ExcessTipProductCode = nfceConfiguration.ExcessTipProductId,
                TipPercentageLimit = nfceConfiguration.TipPercentageLimit,
            };
        }
    }
}
