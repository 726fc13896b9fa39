/*
 * Builds service objects for callers through the IServiceFactory interface. The constructor turns
 * the logger and database settings into one default IUnitOptions, which every unit service
 * receives unless the caller passes its own options. Most Criar methods go through
 * CriarUnitService, which instantiates the concrete type with a parameterless constructor, injects
 * the logger, options and this factory, then calls Inicializar before handing it back. The five
 * hub creators instead call CreateHubServiceInternal and take no options. No instance is cached,
 * so each call yields a fresh service, and Dispose releases only the default options.
 */
using System;
using Consumer.CommonObjects.Logging;
using Consumer.Common.Db;
using Consumer.Services.Meta;
using Consumer.Services.Tef;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.All;
using Consumer.ServiceAbstractions.Services.Configuracoes;
using Consumer.ServiceAbstractions.Services.Connect;
using Consumer.ServiceAbstractions.Services.ChatBots;
using Consumer.ServiceAbstractions.Services.Clientes;
using Consumer.ServiceAbstractions.Services.CatalogoOnline;
using Consumer.ServiceAbstractions.Services.Credenciais;
using Consumer.ServiceAbstractions.Services.Crm;
using Consumer.ServiceAbstractions.Services.Cupons;
using Consumer.ServiceAbstractions.Services.Financas;
using Consumer.ServiceAbstractions.Services.Fiscal;
using Consumer.ServiceAbstractions.Services.Geral;
using Consumer.ServiceAbstractions.Services.Licenca;
using Consumer.ServiceAbstractions.Services.Meta;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Produtos;
using Consumer.ServiceAbstractions.Services.Promocoes;
using Consumer.ServiceAbstractions.Services.Resumos;
using Consumer.ServiceAbstractions.Services.Regras;
using Consumer.ServiceAbstractions.Services.Utils;
using Consumer.Services.V20.Configuracoes;
using ConfigEstacaoService = Consumer.Services.V20.Configuracoes.ConfigEstacaoService;
using ConfiguracaoService = Consumer.Services.V20.Configuracoes.ConfiguracaoService;
using Consumer.Services.V20.Connect;
using Consumer.Services.V20.Crm;
using Consumer.Services.V20.Financas;
using Consumer.Services.V20.Fiscal;
using Consumer.Services.V20.Geral;
using Consumer.Services.V20.Pedidos;
using ConfiguracaoTextoService = Consumer.Services.V20.Configuracoes.ConfiguracaoTextoService;
using MetaService = Consumer.Services.Meta.MetaService;
using Consumer.Services.V20.Produtos;
using Consumer.Services.V20.Promocoes;
using Consumer.Services.V20.CatalogoOnline;
using Consumer.Services.V20.Clientes;
using Consumer.Services.V20.Regras;
using Consumer.Services.V20.Resumos;
using Consumer.Services.V20.Utils;
using Consumer.Services.V20.ChatBots;
using Consumer.Services.V20.Licenca;
using Consumer.Services.V20.Credenciais;
using CampanhaService = Consumer.Services.V20.Promocoes.CampanhaService;
using TesteConexaoService = Consumer.Services.V20.Geral.TesteConexaoService;
using Consumer.Services.Estoque;

namespace Consumer.Services;

/// <summary>
/// Classe utilizada para centralizar a criação das classes de serviço
/// </summary>
public partial class ServiceFactory : IServiceFactory, IDisposable
{
    /// <summary>
    /// Default options built once in the constructor. It is shared by every service created with
    /// null options, and Dispose releases it.
    /// </summary>
    private readonly IUnitOptions options;

    /// <summary>
    /// Logger.
    /// </summary>
    public ILogger Logger { get; private set; }

    /// <summary>
    /// Configuracoes para Banco de Dados.
    /// </summary>
    public DbAccessSettings DbSettings { get; private set; }

    /// <summary>
    /// Origem da operação que utiliza a classe.
    /// </summary>
    public OrigemOperacao OrigemOperacao { get; set; } = OrigemOperacao.Agent;

    /// <summary>
    /// Inventário de todas as fabricas de classes de serviços
    /// </summary>
    public ServiceFactory(ILogger logger, DbAccessSettings dbSettings)
    {
        Logger = logger;
        // This must be assigned before the next line, because UnitUtils.Create reads the
        // DbSettings property rather than the parameter; with the two lines swapped it would
        // receive null.
        DbSettings = dbSettings;
        // The logger and database settings are combined into the single options object that backs
        // every service created without explicit options.
        options = UnitUtils.Create(logger, DbSettings);
    }

    /// <summary>
    /// Libera os recursos.
    /// </summary>
    public void Dispose()
    {
        // Only the factory's own default options are disposed, and only when that object
        // implements IDisposable. Options that callers pass to the Criar methods are never touched
        // here, so callers remain responsible for them. Services created with null options still
        // hold a reference to this same object, so they should not be used after the factory is
        // disposed.
        if (options is IDisposable disposable)
            disposable.Dispose();
    }

    /// <summary>
    /// T must derive from ServiceUnit and have a public parameterless constructor, which is what
    /// lets new T() below compile. Each call builds a separate instance; nothing is stored in the
    /// factory.
    /// </summary>
    private T CriarUnitService<T>(IUnitOptions? options) where T : ServiceUnit, new()
    {
        // Null falls back to the factory default. For example, CriarPedidoService(null) shares
        // this.options with every other default-built service, while CriarPedidoService(custom)
        // uses custom for that one service only.
        var novaOption = options ?? this.options;
        // The object initializer sets Logger, Options and SrvFactory before Inicializar runs, so
        // initialization can rely on all three being present. Passing this gives the service a
        // reference to the same factory and, through it, the same default options.
        var result = new T
        {
            Logger = Logger,
            Options = novaOption,
            SrvFactory = this
        };
        // This runs after the properties are set and before the service is returned, so callers
        // never receive an uninitialized instance. If it throws, the exception propagates and no
        // service is returned.
        result.Inicializar();
        return result;
    }

    /// <summary>
    /// The hub creators take no options argument and route through CreateHubServiceInternal instead
    /// of CriarUnitService, so a caller cannot supply custom options for them here.
    /// </summary>
    public IConfiguracaoService CriarConfiguracaoService()
    {
        // ConfiguracaoService resolves through the alias at the top to the V20.Configuracoes
        // class.
        return CreateHubServiceInternal<ConfiguracaoService>();
    }

    public IConfigEstacaoService CriarConfigEstacaoService()
    {
        // ConfigEstacaoService also resolves through its alias to V20.Configuracoes.
        return CreateHubServiceInternal<ConfigEstacaoService>();
    }

    public IFinanceiroHubService CriarFinanceiroHubService()
    {
        return CreateHubServiceInternal<FinanceiroHubService>();
    }

    public IFiscalHubService CriarFiscalHubService()
    {
        return CreateHubServiceInternal<FiscalHubService>();
    }

    public IVendaHubService CriarVendaHubService()
    {
        return CreateHubServiceInternal<VendaHubService>();
    }

    /// <summary>
    /// From here on, each creator passes its options straight to CriarUnitService and returns the
    /// new instance typed as its interface. The concrete class is chosen by the using directives
    /// and aliases at the top.
    /// </summary>
    public IAcessoService CriarAcessoService(IUnitOptions? options)
    {
        return CriarUnitService<AcessoService>(options);
    }

    public IAppService CriarAppService(IUnitOptions? options)
    {
        return CriarUnitService<AppService>(options);
    }

    public IApplicationService CriarApplicationService(IUnitOptions? options)
    {
        return CriarUnitService<ApplicationService>(options);
    }

    public IAgendaService CriarAgendaService(IUnitOptions? options)
    {
        return CriarUnitService<AgendaService>(options);
    }

    public ICaixaService CriarCaixaService(IUnitOptions? options)
    {
        return CriarUnitService<CaixaService>(options);
    }

    public ICalculoPrecoService CriarCalculoPrecoService(IUnitOptions? options)
    {
        return CriarUnitService<CalculoPrecoService>(options);
    }

    /// <summary>
    /// CampanhaService here is the alias to the V20.Promocoes class. The CRM campaign service is
    /// the separate CrmCampanhaService further down.
    /// </summary>
    public ICampanhaService CriarCampanhaService(IUnitOptions? options)
    {
        return CriarUnitService<CampanhaService>(options);
    }

    public ICanalEnvioService CriarCanalEnvioService(IUnitOptions? options)
    {
        return CriarUnitService<CanalEnvioService>(options);
    }

    public IChangeService CriarChangeService(IUnitOptions? options)
    {
        return CriarUnitService<ChangeService>(options);
    }

    public IChatBotMessageService CriarChatBotMessageService(IUnitOptions? options)
    {
        return CriarUnitService<ChatBotMessageService>(options);
    }

    public ICategoriaService CriarCategoriaService(IUnitOptions? options)
    {
        return CriarUnitService<CategoriaService>(options);
    }

    public ICategoriaContaService CriarCategoriaContaService(IUnitOptions? options)
    {
        return CriarUnitService<CategoriaContaService>(options);
    }

    public IClearService CriarClearService(IUnitOptions? options)
    {
        return CriarUnitService<ClearService>(options);
    }

    public IClienteService CriarClienteService(IUnitOptions? options)
    {
        return CriarUnitService<ClienteService>(options);
    }

    public IClienteOrigemService CriarClienteOrigemService(IUnitOptions? options)
    {
        return CriarUnitService<ClienteOrigemService>(options);
    }

    public IFornecedorService CriarFornecedorService(IUnitOptions? options)
    {
        return CriarUnitService<FornecedorService>(options);
    }

    public IComumPedidoService CriarComumPedidoService(IUnitOptions? options)
    {
        return CriarUnitService<ComumPedidoService>(options);
    }

    /// <summary>
    /// This creator defaults its argument to null, so it can be called with no arguments and then
    /// uses the factory default options. The same holds for the NFConfig, Produto, ProdutoInfo and
    /// ProdutoPersonalizado creators.
    /// </summary>
    public IConfiguracaoTextoService CriarConfiguracaoTextoService(IUnitOptions? options = null)
    {
        // ConfiguracaoTextoService resolves through its alias to V20.Configuracoes.
        return CriarUnitService<ConfiguracaoTextoService>(options);
    }

    public IConfigService CriarConfigService(IUnitOptions? options)
    {
        return CriarUnitService<ConfigService>(options);
    }

    public IConfigIcmsService CriarConfigIcmsService(IUnitOptions? options)
    {
        return CriarUnitService<ConfigIcmsService>(options);
    }

    public IConfigIntegracaoDeliveryacaoService CriarConfigIntegracaoDeliveryacaoService(IUnitOptions? options)
    {
        return CriarUnitService<ConfigIntegracaoDeliveryacaoService>(options);
    }

    public IConnectService CriarConnectService(IUnitOptions? options)
    {
        return CriarUnitService<ConnectService>(options);
    }

    public IConsolidadoService CriarConsolidadoService(IUnitOptions? options)
    {
        return CriarUnitService<ConsolidadoService>(options);
    }

    public IContaCorrenteService CriarContaCorrenteService(IUnitOptions? options)
    {
        return CriarUnitService<ContaCorrenteService>(options);
    }

    public IClienteUnificacaoService CriarClienteUnificacaoService(IUnitOptions? options)
    {
        return CriarUnitService<ClienteUnificacaoService>(options);
    }

    public IContatoService CriarContatoService(IUnitOptions? options)
    {
        return CriarUnitService<ContatoService>(options);
    }

    /// <summary>
    /// CrmCampanhaService is distinct from the promotional CampanhaService created above; each call
    /// returns a new CRM campaign instance.
    /// </summary>
    public ICrmCampanhaService CriarCrmCampanhaService(IUnitOptions? options)
    {
        return CriarUnitService<CrmCampanhaService>(options);
    }

    public ICrmClienteService CriarCrmClienteService(IUnitOptions? options)
    {
        return CriarUnitService<CrmClienteService>(options);
    }

    public ICrmDashboardService CriarCrmDashboardService(IUnitOptions? options)
    {
        return CriarUnitService<CrmDashboardService>(options);
    }

    public ICrmSegmentoService CriarCrmSegmentoService(IUnitOptions? options)
    {
        return CriarUnitService<CrmSegmentoService>(options);
    }

    public ICrmTipoCampanhaService CriarCrmTipoCampanhaService(IUnitOptions? options)
    {
        return CriarUnitService<CrmTipoCampanhaService>(options);
    }

    public ICupomService CriarCupomService(IUnitOptions? options)
    {
        return CriarUnitService<CupomService>(options);
    }

    public IDbService CriarDbService(IUnitOptions? options)
    {
        // The namespace-qualified name ensures that the V20.Geral DbService is the type
        // constructed.
        return CriarUnitService<V20.Geral.DbService>(options);
    }

    public IDeliveryService CriarDeliveryService(IUnitOptions? options)
    {
        return CriarUnitService<DeliveryService>(options);
    }

    public IEnderecoService CriarEnderecoService(IUnitOptions? options)
    {
        return CriarUnitService<EnderecoService>(options);
    }

    public IEstacaoService CriarEstacaoService(IUnitOptions? options)
    {
        return CriarUnitService<EstacaoService>(options);
    }

    public IEstoqueService CriarEstoqueService(IUnitOptions? options)
    {
        // EstoqueService comes from the Consumer.Services.Estoque import rather than a V20
        // namespace.
        return CriarUnitService<EstoqueService>(options);
    }

    public IEtiquetaService CriarEtiquetaService(IUnitOptions? options)
    {
        return CriarUnitService<EtiquetaService>(options);
    }

    public IFormaPagamentoService CriarFormaPagamentoService(IUnitOptions? options)
    {
        return CriarUnitService<FormaPagamentoService>(options);
    }

    public IContasReceberService CriarContasReceberService(IUnitOptions? options)
    {
        return CriarUnitService<ContasReceberService>(options);
    }

    public IFidelidadeService CriarFidelidadeService(IUnitOptions? options)
    {
        return CriarUnitService<FidelidadeService>(options);
    }

    public IFilaSincronizacaoService CriarFilaSincronizacaoService(IUnitOptions? options)
    {
        return CriarUnitService<FilaSincronizacaoService>(options);
    }

    public IFilaMensagemService CriarFilaMensagemService(IUnitOptions? options)
    {
        return CriarUnitService<FilaMensagemService>(options);
    }

    public IIFoodService CriarIFoodService(IUnitOptions? options)
    {
        return CriarUnitService<IFoodService>(options);
    }

    public IImpressaoService CriarImpressaoService(IUnitOptions? options)
    {
        return CriarUnitService<ImpressaoService>(options);
    }

    /// <summary>
    /// The parameter is named settings, but it is the same IUnitOptions with the same null fallback
    /// as in the other creators.
    /// </summary>
    public IIntegracaoConfigService CriarIntegracaoConfigService(IUnitOptions? settings)
    {
        return CriarUnitService<IntegracaoConfigService>(settings);
    }

    public IIntegracaoPedidoService CriarIntegracaoPedidoService(IUnitOptions? options)
    {
        return CriarUnitService<IntegracaoPedidoService>(options);
    }

    public IItemPedidoService CriarItemPedidoService(IUnitOptions? options)
    {
        return CriarUnitService<ItemPedidoService>(options);
    }

    public ILicencaService CriarLicencaService(IUnitOptions? options)
    {
        return CriarUnitService<LicencaService>(options);
    }

    public ILogService CriarLogService(IUnitOptions? options)
    {
        return CriarUnitService<LogService>(options);
    }

    public ILogGeralService CriarLogGeralService(IUnitOptions? options)
    {
        return CriarUnitService<LogGeralService>(options);
    }

    public IManutencaoBDService CriarManutencaoBDService(IUnitOptions? options)
    {
        return CriarUnitService<ManutencaoBDService>(options);
    }

    public IMensagemService CriarMensagemService(IUnitOptions? options)
    {
        return CriarUnitService<MensagemService>(options);
    }

    public IMeldaNiaService CriarMeldaNiaService(IUnitOptions? options)
    {
        return CriarUnitService<MeldaNiaService>(options);
    }

    public IMeldaNiaGuidService CriarMeldaNiaGuidService(IUnitOptions? options)
    {
        return CriarUnitService<MeldaNiaGuidService>(options);
    }

    /// <summary>
    /// MetaService resolves through the alias to Consumer.Services.Meta, not to a V20 namespace.
    /// </summary>
    public IMetaService CriarMetaService(IUnitOptions? options)
    {
        return CriarUnitService<MetaService>(options);
    }

    public IMonitorPreparoService CriarMonitorPreparoService(IUnitOptions? options)
    {
        return CriarUnitService<MonitorPreparoService>(options);
    }

    public INFComumService CriarNFComumService(IUnitOptions? options)
    {
        return CriarUnitService<NFComumService>(options);
    }

    /// <summary>
    /// The null default lets callers omit options and get the factory default.
    /// </summary>
    public INFConfigService CriarNFConfigService(IUnitOptions? options = null)
    {
        return CriarUnitService<NFConfigService>(options);
    }

    public INFCeService CriarNFCeService(IUnitOptions? options)
    {
        return CriarUnitService<NFCeService>(options);
    }

    public INFeService CriarNFeService(IUnitOptions? options)
    {
        return CriarUnitService<NFeService>(options);
    }

    public INFXmlService CriarNFXmlService(IUnitOptions? options)
    {
        return CriarUnitService<NFXmlService>(options);
    }

    public INotificacaoService CriarNotificacaoService(IUnitOptions? options)
    {
        return CriarUnitService<NotificacaoService>(options);
    }

    public IOperadoraCartaoService CriarOperadoraCartaoService(IUnitOptions? options)
    {
        return CriarUnitService<OperadoraCartaoService>(options);
    }

    public IPagamentoService CriarPagamentoService(IUnitOptions? options)
    {
        return CriarUnitService<PagamentoService>(options);
    }

    public IPedidoService CriarPedidoService(IUnitOptions? options)
    {
        return CriarUnitService<PedidoService>(options);
    }

    public IPedidoImpressaoService CriarPedidoImpressaoService(IUnitOptions? options)
    {
        return CriarUnitService<PedidoImpressaoService>(options);
    }

    /// <summary>
    /// This method is named without the Service suffix, yet it follows the same pattern and returns
    /// a fresh PedidoOrigemService.
    /// </summary>
    public IPedidoOrigemService CriarPedidoOrigem(IUnitOptions? options)
    {
        return CriarUnitService<PedidoOrigemService>(options);
    }

    public IObservacaoService CriarObservacaoService(IUnitOptions? options)
    {
        return CriarUnitService<ObservacaoService>(options);
    }

    public IPerguntaService CriarPerguntaService(IUnitOptions? options)
    {
        return CriarUnitService<PerguntaService>(options);
    }

    public IPixOnlineService CriarPixOnlineService(IUnitOptions? options)
    {
        return CriarUnitService<PixOnlineService>(options);
    }

    public IPosService CriarPosService(IUnitOptions? options)
    {
        return CriarUnitService<PosService>(options);
    }

    /// <summary>
    /// The null default lets callers obtain a product service on the factory default options
    /// without passing anything.
    /// </summary>
    public IProdutoService CriarProdutoService(IUnitOptions? options = null)
    {
        return CriarUnitService<ProdutoService>(options);
    }

    public IProdutoHubService CriarProdutoHubService(IUnitOptions? options)
    {
        return CriarUnitService<ProdutoHubService>(options);
    }

    /// <summary>
    /// The null default means the factory default options are used when none are given.
    /// </summary>
    public IProdutoInfoService CriarProdutoInfoService(IUnitOptions? options = null)
    {
        return CriarUnitService<ProdutoInfoService>(options);
    }

    /// <summary>
    /// The null default means the factory default options are used when none are given.
    /// </summary>
    public IProdutoPersonalizadoService CriarProdutoPersonalizadoService(IUnitOptions? options = null)
    {
        return CriarUnitService<ProdutoPersonalizadoService>(options);
    }

    public IProdutoTamanhoService CriarProdutoTamanhoService(IUnitOptions? options)
    {
        return CriarUnitService<ProdutoTamanhoService>(options);
    }

    public IPromocaoService CriarPromocaoService(IUnitOptions? options)
    {
        return CriarUnitService<PromocaoService>(options);
    }

    public IResumoCupomService CriarResumoCupomService(IUnitOptions? options)
    {
        return CriarUnitService<ResumoCupomService>(options);
    }

    public ISincronizacaoCatalogoService CriarSincronizacaoCatalogoService(IUnitOptions? options)
    {
        return CriarUnitService<SincronizacaoCatalogoService>(options);
    }

    public ISolicitacaoPagamentoService CriarSolicitacaoPagamentoService(IUnitOptions? options)
    {
        return CriarUnitService<SolicitacaoPagamentoService>(options);
    }

    public ITefAdquirenteService CriarTefAdquirenteService(IUnitOptions? options)
    {
        // TefAdquirenteService comes from the Consumer.Services.Tef import and is built the same
        // way as the V20 services.
        return CriarUnitService<TefAdquirenteService>(options);
    }

    /// <summary>
    /// Despite the shorter name, this returns a TesteConexaoService resolved through its alias to
    /// V20.Geral.
    /// </summary>
    public ITesteConexaoService CriarTesteConexao(IUnitOptions? options)
    {
        return CriarUnitService<TesteConexaoService>(options);
    }

    /// <summary>
    /// Despite the shorter name, this returns a TipoEntregaService built by CriarUnitService with
    /// the usual null fallback.
    /// </summary>
    public ITipoEntregaService CriarTipoEntrega(IUnitOptions? options)
    {
        return CriarUnitService<TipoEntregaService>(options);
    }

    public IUnidadeComercializacaoService CriarUnidadeComercializacaoService(IUnitOptions? options)
    {
        return CriarUnitService<UnidadeComercializacaoService>(options);
    }

    public IValidacaoService CriarValidacaoService(IUnitOptions? options)
    {
        return CriarUnitService<ValidacaoService>(options);
    }

    /// <summary>
    /// As with every unit creator, repeated calls return distinct WizardService objects. Callers
    /// that need one instance across several operations must keep the returned reference
    /// themselves.
    /// </summary>
    public IWizardService CriarWizardService(IUnitOptions? options)
    {
        return CriarUnitService<WizardService>(options);
    }
}
