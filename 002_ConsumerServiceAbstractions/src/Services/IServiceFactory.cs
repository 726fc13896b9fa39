/*
 * Declares the factory through which callers obtain services. Because it is IDisposable, whoever
 * creates one should dispose it, for example with a using block. It exposes a logger, read-only
 * database settings and a settable operation origin, then one Criar method per service. Five hub
 * or configuration creators take no arguments, and every other creator takes an optional
 * IUnitOptions. When that argument is null, the choice of units of work is left to the
 * implementation. The options object carries both Unit and CmdUnit, so it is the one argument
 * through which a caller can point several services at the same pair.
 */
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
    public interface IServiceFactory : IDisposable
    {
        ILogger Logger { get; }
        /// <summary>
        /// Because it has a setter, the origin can change on a live factory. Its default, 0,
        /// matches no OrigemOperacao member, since the enum starts at Desktop = 1. Aliases such as
        /// Usuario or Mobile store 1 or 2, identical to Desktop or ComandaMobile, so they cannot be
        /// told apart here.
        /// </summary>
        OrigemOperacao OrigemOperacao { get; set; }

        /// <summary>
        /// This property is read-only, unlike IHubService.DbSettings, which is writable. A hub
        /// holding this factory can therefore carry settings that differ from the factory's.
        /// </summary>
        DbAccessSettings DbSettings { get; }
        /// <summary>
        /// This and the next four creators take no IUnitOptions, so a caller cannot hand them a
        /// unit of work through these signatures.
        /// </summary>
        Configuracoes.IConfiguracaoService CriarConfiguracaoService();
        Configuracoes.IConfigEstacaoService CriarConfigEstacaoService();
        IFinanceiroHubService CriarFinanceiroHubService();
        IFiscalHubService CriarFiscalHubService();
        Pedidos.IVendaHubService CriarVendaHubService();

        /// <summary>
        /// From here on every creator takes IUnitOptions defaulting to null, so a call like
        /// CriarAcessoService() compiles. Passing an options object supplies the Unit and CmdUnit
        /// pair instead of leaving it to the implementation.
        /// </summary>
        Services.Credenciais.IAcessoService CriarAcessoService(IUnitOptions options = null);
        Services.Geral.IAgendaService CriarAgendaService(IUnitOptions options = null);
        Services.Geral.IAppService CriarAppService(IUnitOptions options = null);
        Utils.IApplicationService CriarApplicationService(IUnitOptions options = null);
        Services.Financas.ICaixaService CriarCaixaService(IUnitOptions options = null);
        Services.Produtos.ICalculoPrecoService CriarCalculoPrecoService(IUnitOptions options = null);
        Services.Produtos.ICategoriaService CriarCategoriaService(IUnitOptions options = null);
        /// <summary>
        /// This parameter is named settings, not options, so a named-argument call must be
        /// CriarCategoriaContaService(settings: opts); writing options: opts does not compile.
        /// </summary>
        Services.Financas.ICategoriaContaService CriarCategoriaContaService(IUnitOptions settings = null);
        Services.Promocoes.ICampanhaService CriarCampanhaService(IUnitOptions options = null);
        Services.Crm.ICanalEnvioService CriarCanalEnvioService(IUnitOptions options = null);
        /// <summary>
        /// Returns the chat bot contract whose builders yield ListResponse, so one input can
        /// produce several messages.
        /// </summary>
        Services.ChatBots.IChatBotMessageService CriarChatBotMessageService(IUnitOptions options = null);
        Services.Geral.IClearService CriarClearService(IUnitOptions options = null);
        Services.Pedidos.IClienteService CriarClienteService(IUnitOptions options = null);
        Services.Credenciais.IClienteOrigemService CriarClienteOrigemService(IUnitOptions options = null);
        Services.Financas.IFornecedorService CriarFornecedorService(IUnitOptions options = null);
        Services.Pedidos.IComumPedidoService CriarComumPedidoService(IUnitOptions options = null);
        Services.Configuracoes.IConfigService CriarConfigService(IUnitOptions options = null);
        Services.Fiscal.IConfigIcmsService CriarConfigIcmsService(IUnitOptions options = null);
        Services.Configuracoes.IConfigIntegracaoDeliveryacaoService CriarConfigIntegracaoDeliveryacaoService(IUnitOptions options = null);
        Services.Configuracoes.IConfiguracaoTextoService CriarConfiguracaoTextoService(IUnitOptions options = null);
        Services.Connect.IConnectService CriarConnectService(IUnitOptions options = null);
        Services.Pedidos.IConsolidadoService CriarConsolidadoService(IUnitOptions options = null);
        Services.Financas.IContaCorrenteService CriarContaCorrenteService(IUnitOptions options = null);
        Services.Financas.IContasReceberService CriarContasReceberService(IUnitOptions options = null);
        Services.Clientes.IClienteUnificacaoService CriarClienteUnificacaoService(IUnitOptions options = null);
        Services.Credenciais.IContatoService CriarContatoService(IUnitOptions options = null);
        Services.Crm.ICrmCampanhaService CriarCrmCampanhaService(IUnitOptions options = null);
        Services.Crm.ICrmClienteService CriarCrmClienteService(IUnitOptions options = null);
        Services.Crm.ICrmDashboardService CriarCrmDashboardService(IUnitOptions options = null);
        Services.Crm.ICrmSegmentoService CriarCrmSegmentoService(IUnitOptions options = null);
        Services.Crm.ICrmTipoCampanhaService CriarCrmTipoCampanhaService(IUnitOptions options = null);
        Services.Cupons.ICupomService CriarCupomService(IUnitOptions options = null);
        /// <summary>
        /// Same name as IInfraServiceFactory.CriarDbService, but here the options may be omitted,
        /// while there they are required.
        /// </summary>
        Services.Geral.IDbService CriarDbService(IUnitOptions options = null);
        Services.Pedidos.IDeliveryService CriarDeliveryService(IUnitOptions options = null);
        Services.Credenciais.IEnderecoService CriarEnderecoService(IUnitOptions options = null);
        Services.Geral.IEstacaoService CriarEstacaoService(IUnitOptions options = null);
        Services.Produtos.IEstoqueService CriarEstoqueService(IUnitOptions options = null);
        Services.Financas.IFormaPagamentoService CriarFormaPagamentoService(IUnitOptions options = null);
        Services.Promocoes.IFidelidadeService CriarFidelidadeService(IUnitOptions options = null);
        Services.Geral.IFilaMensagemService CriarFilaMensagemService(IUnitOptions options = null);
        Services.Pedidos.IIFoodService CriarIFoodService(IUnitOptions options = null);
        /// <summary>
        /// This parameter is also named settings, as is the one on CriarIntegracaoConfigService
        /// below, so named arguments to both must use settings:.
        /// </summary>
        Services.Geral.IImpressaoService CriarImpressaoService(IUnitOptions settings = null);
        Services.Pedidos.IIntegracaoConfigService CriarIntegracaoConfigService(IUnitOptions settings = null);
        Services.Pedidos.IIntegracaoPedidoService CriarIntegracaoPedidoService(IUnitOptions options = null);
        Services.Pedidos.IItemPedidoService CriarItemPedidoService(IUnitOptions options = null);
        Services.Licenca.ILicencaService CriarLicencaService(IUnitOptions options = null);
        Services.Geral.ILogService CriarLogService(IUnitOptions options = null);
        Services.Geral.ILogGeralService CriarLogGeralService(IUnitOptions options = null);
        Services.Geral.IFilaSincronizacaoService CriarFilaSincronizacaoService(IUnitOptions options = null);
        Services.Geral.IManutencaoBDService CriarManutencaoBDService(IUnitOptions options = null);
        Services.Geral.IMensagemService CriarMensagemService(IUnitOptions options = null);
        Services.Pedidos.IMeldaNiaService CriarMeldaNiaService(IUnitOptions options = null);
        Services.Geral.IMeldaNiaGuidService CriarMeldaNiaGuidService(IUnitOptions options = null);
        Services.Meta.IMetaService CriarMetaService(IUnitOptions options = null);
        Services.Pedidos.IMonitorPreparoService CriarMonitorPreparoService(IUnitOptions options = null);
        Services.Fiscal.INFComumService CriarNFComumService(IUnitOptions options = null);
        Services.Fiscal.INFConfigService CriarNFConfigService(IUnitOptions options = null);
        Services.Fiscal.INFCeService CriarNFCeService(IUnitOptions options = null);
        Services.Fiscal.INFeService CriarNFeService(IUnitOptions options = null);
        Services.Fiscal.INFXmlService CriarNFXmlService(IUnitOptions options = null);
        Services.Geral.INotificacaoService CriarNotificacaoService(IUnitOptions options = null);
        Services.Financas.IOperadoraCartaoService CriarOperadoraCartaoService(IUnitOptions options = null);
        Services.Financas.IPagamentoService CriarPagamentoService(IUnitOptions options = null);
        Services.Pedidos.IPedidoService CriarPedidoService(IUnitOptions options = null);
        Services.Pedidos.IPedidoImpressaoService CriarPedidoImpressaoService(IUnitOptions options = null);
        /// <summary>
        /// Lacks the Service suffix, as do CriarTesteConexao and CriarTipoEntrega, so a search for
        /// names ending in Service misses these three.
        /// </summary>
        Services.Pedidos.IPedidoOrigemService CriarPedidoOrigem(IUnitOptions options = null);
        Services.Produtos.IObservacaoService CriarObservacaoService(IUnitOptions options = null);
        Services.Produtos.IPerguntaService CriarPerguntaService(IUnitOptions options = null);
        Services.Financas.IPixOnlineService CriarPixOnlineService(IUnitOptions options = null);
        Services.Financas.IPosService CriarPosService(IUnitOptions options = null);
        Services.Produtos.IProdutoService CriarProdutoService(IUnitOptions options = null);
        Services.Produtos.IProdutoHubService CriarProdutoHubService(IUnitOptions options = null);
        Services.Produtos.IProdutoInfoService CriarProdutoInfoService(IUnitOptions options = null);
        Services.Produtos.IProdutoPersonalizadoService CriarProdutoPersonalizadoService(IUnitOptions options = null);
        Services.Promocoes.IPromocaoService CriarPromocaoService(IUnitOptions options = null);
        Services.Resumos.IResumoCupomService CriarResumoCupomService(IUnitOptions options = null);
        Services.Financas.ISolicitacaoPagamentoService CriarSolicitacaoPagamentoService(IUnitOptions options = null);
        Services.Financas.ITefAdquirenteService CriarTefAdquirenteService(IUnitOptions options = null);
        Services.Geral.ITesteConexaoService CriarTesteConexao(IUnitOptions options = null);
        Services.Pedidos.ITipoEntregaService CriarTipoEntrega(IUnitOptions options = null);
        Services.Produtos.IUnidadeComercializacaoService CriarUnidadeComercializacaoService(IUnitOptions options = null);
        Services.Regras.IValidacaoService CriarValidacaoService(IUnitOptions options = null);
        /// <summary>
        /// No member here has a body, so adding a service means declaring a Criar method here and
        /// implementing it in every class that implements this interface.
        /// </summary>
        Services.Pedidos.IWizardService CriarWizardService(IUnitOptions options = null);
    }
}
