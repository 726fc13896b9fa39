using Consumer.ServiceAbstractions.RepositoriesCmd.DHCmd;

namespace Consumer.ServiceAbstractions.RepositoriesCmd
{
    /// <summary>
    /// Reads delivery integration settings from the configuration by provider.
    /// </summary>
    public interface IDHCmdRepository
    {
        /// <summary>
        /// Selecioar o providerId da primeira intgração ativa no config
        /// </summary>
        ProviderIdInfo SelecionarPrimeiraIntegracao();

        /// <summary>
        /// Selecionar o valor do parametro no config para o provider
        /// </summary>
        /// <param name="providerId">Código do delivery</param>
        /// <param name="paramName">Nome do parametro</param>
        string SelecionarParametroConfig(short providerId, string paramName);
    }
}
