using Consumer.CommonObjects.Logging;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.All;
using Consumer.ServiceAbstractions.Services.Credenciais;
using Consumer.ServiceAbstractions.Services.Financas;
using Consumer.ServiceAbstractions.Services.Fiscal;
using Consumer.ServiceAbstractions.Services.Geral;
using System;

namespace Consumer.ServiceAbstractions.Services
{
    /// <summary>
    /// Central factory for business services. It is disposable, so dispose it once the services it
    /// created are no longer in use.
    /// </summary>
    public interface IServiceFactory : IDisposable
    {
        ILogger Logger { get; }
        /// <summary>
        /// Settable, so the operation origin can be assigned after the factory is built.
        /// </summary>
        OrigemOperacao OrigemOperacao { get; set; }

        DbAccessSettings DbSettings { get; }
        /// <summary>
        /// The parameterless creators build services without an IUnitOptions argument, unlike the
        /// creators below.
        /// </summary>
        Configuracoes.IConfiguracaoService CriarConfiguracaoService();
        Configuracoes.IConfigEstacaoService CriarConfigEstacaoService();
        IFinanceiroHubService CriarFinanceiroHubService();
        IFiscalHubService CriarFiscalHubService();
        Pedidos.IVendaHubService CriarVendaHubService();

        /// <summary>
        /// Every creator below takes an IUnitOptions. Services built from the same options receive
        /// the same Unit and CmdUnit, so their work shares one unit.
        /// </summary>
        Services.Credenciais.IAcessoService CriarAcessoService(IUnitOptions options);
        Services.Geral.IAgendaService CriarAgendaService(IUnitOptions options);
        Services.Geral.IAppService CriarAppService(IUnitOptions options);
        Utils.IApplicationService CriarApplicationService(IUnitOptions options);
        Services.Financas.ICaixaService CriarCaixaService(IUnitOptions options);
        Services.Produtos.ICalculoPrecoService CriarCalculoPrecoService(IUnitOptions options);
        Services.Produtos.ICategoriaService CriarCategoriaService(IUnitOptions options);
        /// <summary>
        /// Parameter is named settings here and in a couple of other creators, but it is the same
        /// IUnitOptions type.
        /// </summary>
        Services.Financas.ICategoriaContaService CriarCategoriaContaService(IUnitOptions settings);
        Services.Promocoes.ICampanhaService CriarCampanhaService(IUnitOptions options);
        Services.Crm.ICanalEnvioService CriarCanalEnvioService(IUnitOptions options);
        Services.ChatBots.IChatBotMessageService CriarChatBotMessageService(IUnitOptions options);
        Services.Geral.IClearService CriarClearService(IUnitOptions options);
        Services.Pedidos.IClienteService CriarClienteService(IUnitOptions options);
        Services.Credenciais.IClienteOrigemService CriarClienteOrigemService(IUnitOptions options);
        Services.Financas.IFornecedorService CriarFornecedorService(IUnitOptions options);
        Services.Pedidos.IComumPedidoService CriarComumPedidoService(IUnitOptions options);
        Services.Configuracoes.IConfigService CriarConfigService(IUnitOptions options);
        Services.Fiscal.IConfigIcmsService CriarConfigIcmsService(IUnitOptions options);
        Services.Configuracoes.IConfigIntegracaoDeliveryacaoService CriarConfigIntegracaoDeliveryacaoService(IUnitOptions options);
        Services.Configuracoes.IConfiguracaoTextoService CriarConfiguracaoTextoService(IUnitOptions options);
        Services.Connect.IConnectService CriarConnectService(IUnitOptions options);
        Services.Pedidos.IConsolidadoService CriarConsolidadoService(IUnitOptions options);
        Services.Financas.IContaCorrenteService CriarContaCorrenteService(IUnitOptions options);
        Services.Financas.IContasReceberService CriarContasReceberService(IUnitOptions options);
        Services.Clientes.IClienteUnificacaoService CriarClienteUnificacaoService(IUnitOptions options);
        Services.Credenciais.IContatoService CriarContatoService(IUnitOptions options);
        Services.Crm.ICrmCampanhaService CriarCrmCampanhaService(IUnitOptions options);
        Services.Crm.ICrmClienteService CriarCrmClienteService(IUnitOptions options);
        Services.Crm.ICrmDashboardService CriarCrmDashboardService(IUnitOptions options);
        Services.Crm.ICrmSegmentoService CriarCrmSegmentoService(IUnitOptions options);
        Services.Crm.ICrmTipoCampanhaService CriarCrmTipoCampanhaService(IUnitOptions options);
        Services.Cupons.ICupomService CriarCupomService(IUnitOptions options);
        Services.Geral.IDbService CriarDbService(IUnitOptions options);
        Services.Pedidos.IDeliveryService CriarDeliveryService(IUnitOptions options);
        Services.Credenciais.IEnderecoService CriarEnderecoService(IUnitOptions options);
        Services.Geral.IEstacaoService CriarEstacaoService(IUnitOptions options);
        Services.Produtos.IEstoqueService CriarEstoqueService(IUnitOptions options);
        Services.Financas.IFormaPagamentoService CriarFormaPagamentoService(IUnitOptions options);
        Services.Promocoes.IFidelidadeService CriarFidelidadeService(IUnitOptions options);
        Services.Geral.IFilaMensagemService CriarFilaMensagemService(IUnitOptions options);
        Services.Pedidos.IIFoodService CriarIFoodService(IUnitOptions options);
        Services.Geral.IImpressaoService CriarImpressaoService(IUnitOptions settings);
        Services.Pedidos.IIntegracaoConfigService CriarIntegracaoConfigService(IUnitOptions settings);
        Services.Pedidos.IIntegracaoPedidoService CriarIntegracaoPedidoService(IUnitOptions options);
        Services.Pedidos.IItemPedidoService CriarItemPedidoService(IUnitOptions options);
        Services.Licenca.ILicencaService CriarLicencaService(IUnitOptions options);
        Services.Geral.ILogService CriarLogService(IUnitOptions options);
        Services.Geral.ILogGeralService CriarLogGeralService(IUnitOptions options);
        Services.Geral.IManutencaoBDService CriarManutencaoBDService(IUnitOptions options);
        Services.Geral.IMensagemService CriarMensagemService(IUnitOptions options);
        Services.Pedidos.IMeldaNiaService CriarMeldaNiaService(IUnitOptions options);
        Services.Geral.IMeldaNiaGuidService CriarMeldaNiaGuidService(IUnitOptions options);
        Services.Meta.IMetaService CriarMetaService(IUnitOptions options);
        Services.Pedidos.IMonitorPreparoService CriarMonitorPreparoService(IUnitOptions options);
        Services.Fiscal.INFComumService CriarNFComumService(IUnitOptions options);
        Services.Fiscal.INFConfigService CriarNFConfigService(IUnitOptions options);
        Services.Fiscal.INFCeService CriarNFCeService(IUnitOptions options);
        Services.Fiscal.INFeService CriarNFeService(IUnitOptions options);
        Services.Fiscal.INFXmlService CriarNFXmlService(IUnitOptions options);
        Services.Geral.INotificacaoService CriarNotificacaoService(IUnitOptions options);
        Services.Financas.IOperadoraCartaoService CriarOperadoraCartaoService(IUnitOptions options);
        Services.Financas.IPagamentoService CriarPagamentoService(IUnitOptions options);
        Services.Pedidos.IPedidoService CriarPedidoService(IUnitOptions options);
        Services.Pedidos.IPedidoImpressaoService CriarPedidoImpressaoService(IUnitOptions options);
        /// <summary>
        /// Unlike most creators, this name has no Service suffix, so search for it by this exact
        /// name.
        /// </summary>
        Services.Pedidos.IPedidoOrigemService CriarPedidoOrigem(IUnitOptions options);
        Services.Produtos.IObservacaoService CriarObservacaoService(IUnitOptions options);
        Services.Produtos.IPerguntaService CriarPerguntaService(IUnitOptions options);
        Services.Financas.IPixOnlineService CriarPixOnlineService(IUnitOptions options);
        Services.Financas.IPosService CriarPosService(IUnitOptions options);
        Services.Produtos.IProdutoService CriarProdutoService(IUnitOptions options);
        Services.Produtos.IProdutoHubService CriarProdutoHubService(IUnitOptions options);
        Services.Produtos.IProdutoInfoService CriarProdutoInfoService(IUnitOptions options);
        Services.Produtos.IProdutoPersonalizadoService CriarProdutoPersonalizadoService(IUnitOptions options);
        Services.Promocoes.IPromocaoService CriarPromocaoService(IUnitOptions options);
        Services.Resumos.IResumoCupomService CriarResumoCupomService(IUnitOptions options);
        Services.Financas.ISolicitacaoPagamentoService CriarSolicitacaoPagamentoService(IUnitOptions options);
        Services.Financas.ITefAdquirenteService CriarTefAdquirenteService(IUnitOptions options);
        /// <summary>
        /// Also lacks the Service suffix, as does CriarTipoEntrega below.
        /// </summary>
        Services.Geral.ITesteConexaoService CriarTesteConexao(IUnitOptions options);
        Services.Pedidos.ITipoEntregaService CriarTipoEntrega(IUnitOptions options);
        Services.Produtos.IUnidadeComercializacaoService CriarUnidadeComercializacaoService(IUnitOptions options);
        Services.Regras.IValidacaoService CriarValidacaoService(IUnitOptions options);
        Services.Pedidos.IWizardService CriarWizardService(IUnitOptions options);
    }
}
