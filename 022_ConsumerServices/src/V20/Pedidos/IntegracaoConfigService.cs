using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.RepositoriesCmd.DHCmd;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.Utils.Extensions.Logging;
using System;

namespace Consumer.Services.V20.Pedidos
{
    /// <summary>
    /// Reads the delivery integration providers configured in the database.
    /// </summary>
    public class IntegracaoConfigService : ServiceUnit, IIntegracaoConfigService
    {
        /// <summary>
        /// The model is null when no custom provider is configured.
        /// </summary>
        public SingleResponse<ProviderIdInfo> SelecionarPrimeiroProviderId()
        {
            try
            {
                return new SingleResponse<ProviderIdInfo>(Options.CmdUnit.DeliveryHub.SelecionarPrimeiraIntegracao());
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<ProviderIdInfo>(ex);
            }
        }
    }
}
