/*
 * Declares the general configuration service: parameters named by ParametrosEnum are written
 * through typed Salvar overloads and read back through a generic Selecionar, while the
 * RetornarConfig methods return grouped config objects per feature area. Of these, only the local
 * printing section takes an argument, a machine identifier, so it is the one read per machine.
 * CriarParametros, SalvarConfigPedidoSenha and LimparNumeroPedidoSenha are write operations
 * outside the plain per-parameter save.
 */
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Configuracoes
{
    public interface IConfiguracaoService
    {
        IExecutionResponse CriarParametros();
        /// <summary>
        /// Overloads for string, bool, int and long let a caller pass a value in its own type
        /// without turning it into text first.
        /// </summary>
        IExecutionResponse Salvar(ParametrosEnum config, string valor);
        IExecutionResponse Salvar(ParametrosEnum config, bool valor);
        IExecutionResponse Salvar(ParametrosEnum config, int valor);
        IExecutionResponse Salvar(ParametrosEnum config, long valor);
        /// <summary>
        /// The caller chooses T, so it has to match the type stored for that parameter; the
        /// signature does not tie T to the enum member.
        /// </summary>
        SingleResponse<T> Selecionar<T>(ParametrosEnum config);

        SingleResponse<SistemaConfig> RetornarConfigSistema();
        SingleResponse<AppEntregadorConfig> RetornarConfigAppEntregador();
        SingleResponse<BackupConfig> RetornarConfigBackup();
        SingleResponse<CatalogoOnlineConfig> RetornarConfigCatalogoOnline();
        SingleResponse<ChatConfig> RetornarConfigChat();
        SingleResponse<ChatBotConfig> RetornarConfigChatBot();
        SingleResponse<ConnectConfig> RetornarConfigConnect();
        SingleResponse<CrmConfig> RetornarConfigCrm();
		SingleResponse<CupomConfig> RetornarConfigCupom();
        SingleResponse<EstabelecimentoConfig> RetornarConfigEstabelecimento();
        SingleResponse<EstoqueConfig> RetornarConfigEstoque();
        SingleResponse<FiscalConfig> RetornarConfigFiscal();
        SingleResponse<FiscalSyncConfig> RetornarConfigFiscalSync();
        SingleResponse<GorjetaConfig> RetornarConfigGorjeta();
        SingleResponse<ImpressaoConfig> RetornarConfigImpressao();
        SingleResponse<ImpressaoLocalConfig> RetornarConfigImpressaoLocal(string maquinaID);
        SingleResponse<IntegracaoConfig> RetornarConfigIntegracao();
        SingleResponse<IvaConfig> RetornarConfigIva();
        SingleResponse<LicencaConfig> RetornarConfigLicenca();
        SingleResponse<MeldaNiaConfig> RetornarConfigMeldaNia();
		SingleResponse<MonitorPreparoConfig> RetornarConfigMonitorPreparo();
        SingleResponse<PedidoConfig> RetornarConfigPedido();
        SingleResponse<PedidoSenhaConfig> RetornarConfigPedidoSenha();
        IExecutionResponse SalvarConfigPedidoSenha(SalvarPedidoSenhaParam param);
        IExecutionResponse LimparNumeroPedidoSenha();
        SingleResponse<ProdutoConfig> RetornarConfigProduto();
        SingleResponse<PagamentoConfig> RetornarConfigPagamento();
        SingleResponse<SmartDeliveryConfig> RetornarConfigSmartDelivery();
        SingleResponse<MapaConfig> RetornarConfigMapa();
        SingleResponse<TotemConfig> RetornarConfigTotem();
        SingleResponse<PixConfig> RetornarConfigPix();
    }
}
