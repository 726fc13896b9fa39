/*
 * Reads the fiscal and tip settings from the system repository and turns the raw stored values
 * into typed results. Both methods fetch the Nfce configuration and throw a ConfigurationException
 * when it is absent, and the fiscal method also needs the system configuration to get the state.
 * Integer flags become booleans by comparing with 1, so any other stored value, 2 for example,
 * reads as false. Numeric codes are cast directly onto the enum types.
 */
using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Models.Auxiliary;
using ComandaApp.Domain.Repositories.Base;
using ComandaApp.Domain.Services.Base.Interfaces;
using ComandaApp.Exception;
using ComandaApp.Exception.BaseException.System;

namespace ComandaApp.Domain.Services.Base
{
    public class SystemConfigurationService(ISystemRepository systemRepository) : ISystemConfigurationService
    {
        private readonly ISystemRepository _systemRepository = systemRepository;

        public async Task<FiscalConfigurationResult> GetFiscalConfigurationAsync()
        {
            // The Nfce row is fetched before the system row, so when both are missing the Nfce
            // error is the one raised.
            var configNfce = await _systemRepository.GetNfceConfigurationAsync() ??
                throw new ConfigurationException(ResourceErrorMessages.INTERNAL_CONFIGURATION_NFCE_NOT_FOUND);

            var configSystem = await _systemRepository.GetConfigurationSystemAsync() ??
                throw new ConfigurationException(ResourceErrorMessages.INTERNAL_CONFIGURATION_SYSTEM_NOT_FOUND);

            return new FiscalConfigurationResult
            {
                Active = configNfce.UseNfce == 1,
                NFeActive = configNfce.UseNfe == 1,
                FiscalDocumentModel = (Enums.FiscalDocumentModels)configNfce.FiscalDocumentModel,
                TaxRegime = (Enums.TaxRegimes)configNfce.TaxRegimeId,
                State = configSystem.State,
                SaveDocument = configNfce.SaveCpfCnpjOrder == 1,
                IcmsExemptionCalculationMethod = configNfce.IcmsExemptionCalculationMethod,
                InitialUseDate = configNfce.InitialUseDate,
                Environment = (Enums.EnvironmentTypes)configNfce.Environment,
                IssueNfeViaComponent = configNfce.IssueNfeViaComponent == 1
            };
        }

        public async Task<TipConfigurationResult> GetTipConfigurationAsync()
        {
            var configNfce = await _systemRepository.GetNfceConfigurationAsync() ??
                throw new ConfigurationException(ResourceErrorMessages.INTERNAL_CONFIGURATION_NFCE_NOT_FOUND);

            return new TipConfigurationResult
            {
                Active = configNfce.EnableTipItem == 1,
                TipProductId = configNfce.TipProductId,
                ExcessTipProductCode = configNfce.ExcessTipProductId,
                TipPercentageLimit = configNfce.TipPercentageLimit
            };
        }
    }
}
