/*
 * Chooses the MeldaNiaSettings endpoint set for a call. In sandbox mode it first tries to
 * deserialize a JSON settings file and falls back to the built-in sandbox set if anything throws;
 * outside sandbox it returns the built-in production set. Each built-in set has six literal
 * addresses, and its MeldaNiaApiAddress always comes from MeldaniaApi.GetApiUrl().
 */
using System;
using System.IO;
using System.Text.Json;
using MeldaNia.ApiServices.Api;
using MeldaNia.Provider;

namespace Quavodor.Services.PedidoOnline
{
    /// <summary>
    /// Picks the set of MeldaNia API endpoints for the current environment.
    /// </summary>
    public static class MeldaNiaApiConfig
    {
        /// <summary>
        /// Nothing is cached. Every call re-checks the sandbox flag and, in sandbox, reads and
        /// parses the file again, so edits to the file take effect on the next call.
        /// </summary>
        public static MeldaNiaSettings GetApiSettings()
        {
            if (CALVONO.Common.Sandbox.IsSandbox)
                try
                {
                    // Reads MeldaNiaApiSettings.config from the CALVONO Tecnologia\CreateInstall
                    // folder under the user's local application data.
                    return Consumer.Core.Json.JsonConverter.Deserialize<MeldaNiaSettings>(File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CALVONO Tecnologia\\CreateInstall", "MeldaNiaApiSettings.config")));
                }
                catch (Exception)
                {
                    // Any exception, whether a missing file, an inaccessible folder or malformed
                    // JSON, is swallowed here without logging and replaced by the built-in sandbox
                    // set.
                    return GetApiSettingsSandbox();
                }
            else
                return GetApiSettingsProduction();

        }

        /// <summary>
        /// Built-in sandbox endpoints; MeldaNiaApiAddress still comes from MeldaniaApi.GetApiUrl()
        /// and not from a literal.
        /// </summary>
        private static MeldaNiaSettings GetApiSettingsSandbox()
        {
            // A new instance is built on each call, so a caller changing its properties does not
            // affect later results.
            return new MeldaNiaSettings
            {
                BenefitsApiAddress = @"https://meldania-benefits-sandbox.quavodorapis.example/api/v1",
                CatalogApiAddress = @"https://meldania-catalog-sandbox.quavodorapis.example/api/v1",
                LogisticsApiAddress = @"https://meldania-logistics-sandbox.quavodorapis.example/api/v1",
                MeldaNiaApiAddress = MeldaniaApi.GetApiUrl(),
                PollingApiAddress = @"https://meldania-polling-sandbox.quavodorapis.example/api/v1",
                MerchantsApiAddress = @"https://meldania-merchants-sandbox.quavodorapis.example/api/v1",
                SalesApiAddress = @"https://meldania-sales-sandbox.quavodorapis.example/api/v1"
            };
        }

        /// <summary>
        /// This set has the same seven properties as the others, with beta host names, and
        /// GetApiSettings never chooses it.
        /// </summary>
        private static MeldaNiaSettings GetApiSettingsBeta()
        {
            return new MeldaNiaSettings
            {
                BenefitsApiAddress = @"https://meldania-benefits-beta.quavodorapis.example/api/v1",
                CatalogApiAddress = @"https://meldania-catalog-beta.quavodorapis.example/api/v1",
                LogisticsApiAddress = @"https://meldania-logistics-beta.quavodorapis.example/api/v1",
                MeldaNiaApiAddress = MeldaniaApi.GetApiUrl(),
                PollingApiAddress = @"https://meldania-polling-beta.quavodorapis.example/api/v1",
                MerchantsApiAddress = @"https://meldania-merchants-beta.quavodorapis.example/api/v1",
                SalesApiAddress = @"https://meldania-sales-beta.quavodorapis.example/api/v1"
            };
        }

        /// <summary>
        /// This set is returned whenever the sandbox flag is false. Unlike on the sandbox path, no
        /// file can override these values.
        /// </summary>
        private static MeldaNiaSettings GetApiSettingsProduction()
        {
            return new MeldaNiaSettings
            {
                BenefitsApiAddress = @"https://meldania-benefits.quavodorapis.example/api/v1",
                CatalogApiAddress = @"https://meldania-catalog.quavodorapis.example/api/v1",
                LogisticsApiAddress = @"https://meldania-logistics.quavodorapis.example/api/v1",
                MeldaNiaApiAddress = MeldaniaApi.GetApiUrl(),
                PollingApiAddress = @"https://meldania-polling.quavodorapis.example/api/v1",
                MerchantsApiAddress = @"https://meldania-merchants.quavodorapis.example/api/v1",
                SalesApiAddress = @"https://meldania-sales.quavodorapis.example/api/v1"
            };
        }
    }

    
}
