/*
 * Passes calls straight through to the V20 configuration service. Every call builds a new V20
 * instance that carries this service's Logger and DbSettings, then returns that instance's
 * response unchanged.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using CALVONO.Common;
using CALVONO.Consumer.Data.Context;

namespace Consumer.Services.Config
{
    /// <summary>
    /// Legacy access to the CONFIGURACAO parameters, kept for the services built over a shared
    /// ConsumerContext; reads and writes go through the V20 ConfiguracaoService on the same database.
    /// </summary>
    public class ConfiguracaoService : ServiceContext
    {
        public ConfiguracaoService() { }

        public ConfiguracaoService(ILogger logger, ConsumerContext context) : base(logger, context) { }

        /// <summary>
        /// A new instance per call keeps no state between calls. Only Logger and DbSettings are
        /// copied; the ConsumerContext given to the constructor is not handed over.
        /// </summary>
        V20.Configuracoes.ConfiguracaoService V20Service()
            => new V20.Configuracoes.ConfiguracaoService { Logger = Logger, DbSettings = DbSettings };

        public SingleResponse<T> RetornarConfiguracao<T>(ParametrosEnum config) => V20Service().Selecionar<T>(config);

        /// <summary>
        /// The four Salvar overloads differ only in the value type, so the V20 service's matching
        /// overload for string, bool, int or long is chosen at compile time.
        /// </summary>
        public IExecutionResponse Salvar(ParametrosEnum config, string valor) => V20Service().Salvar(config, valor);

        public IExecutionResponse Salvar(ParametrosEnum config, bool valor) => V20Service().Salvar(config, valor);

        public IExecutionResponse Salvar(ParametrosEnum config, int valor) => V20Service().Salvar(config, valor);

        public IExecutionResponse Salvar(ParametrosEnum config, long valor) => V20Service().Salvar(config, valor);

        public SingleResponse<AppEntregadorConfig> ObterConfiguracoesAppEntregador() => V20Service().RetornarConfigAppEntregador();

        public SingleResponse<IvaConfig> ObterConfiguracoesIva() => V20Service().RetornarConfigIva();

        public SingleResponse<RegiaoConfig> ObterConfiguracoesRegiao() => V20Service().RetornarConfigRegiao();
    }
}
