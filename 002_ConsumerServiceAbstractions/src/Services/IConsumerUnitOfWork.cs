/*
 * Exposes the ordinary data repositories as getter-only properties of one unit of work, one
 * property per repository interface, plus Detach and DetachPendingInserts. The unit extends
 * IUnitOfWork. IUnitOptions pairs it with IConsumerCmdUnitOfWork, which holds the command-side
 * repositories. A service created by IServiceFactory with an IUnitOptions therefore reaches both
 * units through that one object.
 */
using Consumer.Abstractions.Data.V2;
using Consumer.ServiceAbstractions.Repositories;
using Consumer.ServiceAbstractions.RepositoriesCmd;

namespace Consumer.ServiceAbstractions.Services
{
    /// <summary>
    /// Because it extends IUnitOfWork, any code that accepts the base interface also accepts this
    /// unit. The getters have no setters, so the implementation alone decides when each repository
    /// is created.
    /// </summary>
    public interface IConsumerUnitOfWork : IUnitOfWork
    {
        IAcessoRepository Acesso { get; }
        IAgendaRepository Agenda { get; }
        IAgendaDiaRepository AgendaDia { get; }
        IAparenciaRepository Aparencia { get; }
        IAppRepository App { get; }
        IAppDeliveryConfigRepository AppDeliveryConfig { get; }
        ICaixaRepository Caixa { get; }
        ICaixaOperacaoRepository CaixaOperacao { get; }
        ICampanhaRepository Campanha { get; }
        ICampanhaContatoRepository CampanhaContato { get; }
        ICampanhaExtratoRepository CampanhaExtrato { get; }
        ICanalEnvioRepository CanalEnvio { get; }
        ICategoriaContaRepository CategoriaConta { get; }
        IClienteIntegracaoRepository ClienteIntegracao { get; }
        IClienteOrigemRepository ClienteOrigem { get; }
        IComboItemRepository ComboItem { get; }
        IComboItemOpcaoRepository ComboItemOpcao { get; }
        IConnectConfigRepository ConnectConfig { get; }
        IConfigRepository Config { get; }
        IConfigIcmsRepository ConfigIcms { get; }
        IConfigLocalRepository ConfigLocal { get; }
        IConfigNfceRepository ConfigNfce { get; }
        IConfigEstacaoRepository ConfigEstacao { get; }
        IConfiguracaoRepository Configuracao { get; }
        IConfiguracaoTextoRepository ConfiguracaoTexto { get; }
        IContaCorrenteRepository ContaCorrente { get; }
        IContaPagarRepository ContaPagar { get; }
        IContatoConsolidadoRepository ContatoConsolidado { get; }
        IContatoRepository Contato { get; }
        ICrmCampanhaRepository CrmCampanha { get; }
        ICrmCampanhaClienteRepository CrmCampanhaCliente { get; }
        ICrmCampanhaEnvioRepository CrmCampanhaEnvio { get; }
        ICrmClienteRepository CrmCliente { get; }
        ICrmSegmentoRepository CrmSegmento { get; }
        ICrmSegmentoConfigRepository CrmSegmentoConfig { get; }
        ICrmStatusCampanhaRepository CrmStatusCampanha { get; }
        ICrmTipoCampanhaRepository CrmTipoCampanha { get; }
        ICupomRepository Cupom { get; }
        ICupomAgendaRepository CupomAgenda { get; }
        /// <summary>
        /// Db here and DbCmd on the command unit are separate properties with different repository
        /// interfaces.
        /// </summary>
        IDbRepository Db { get; }
        IDeliveryRepository Delivery { get; }
        IEnderecoRepository Endereco { get; }
        IEstacaoRepository Estacao { get; }
        IEstoqueMovimentacaoRepository EstoqueMovimentacao { get; }
        IEtiquetaRepository Etiqueta { get; }
        IFormaPagamentoRepository FormaPagamento { get; }
        IFormaPagamentoPrazoRepository FormaPagamentoPrazo { get; }
        /// <summary>
        /// FilaMensagem also exists on IConsumerCmdUnitOfWork with a different repository type.
        /// Code holding IUnitOptions picks between them by going through Unit or CmdUnit.
        /// </summary>
        IFilaMensagemRepository FilaMensagem { get; }
        IHistoricoBackupRepository HistoricoBackup { get; }
        IIFoodPedidoRepository IFoodPedido { get; }
        IIFoodPedidoEventoRepository IFoodPedidoEvento { get; }
        IItemPedidoFichaRepository ItemPedidoFicha { get; }
        IItemPedidoTransfRepository ItemPedidoTransf { get; }
        IItemPedidoWizardOpcaoRepository ItemPedidoWizardOpcao { get; }
        IKeyDataRepository KeyData { get; }
        ILogRepository Log { get; }
        ILogGeralRepository LogGeral { get; }
        IMeldaNiaPedidoRepository MeldaNiaPedido { get; }
        IMesaComandaBloqueadaRepository MesaComandaBloqueada { get; }
        INfceRepository Nfce { get; }
        INfeRepository Nfe { get; }
        INFXmlRepository NFXml { get; }
        INotificacaoRepository Notificacao { get; }
        INotificacaoLeituraRepository NotificacaoLeitura { get; }
        IObservacaoRepository Observacao { get; }
        IPagamentoRepository Pagamento { get; }
        IPagamentoPrevistoRepository PagamentoPrevisto { get; }
        /// <summary>
        /// Command-side order queries such as SelecionarTag are declared on IPedidoCmdRepository
        /// and reached through IConsumerCmdUnitOfWork.PedidoCmd, not through this property.
        /// </summary>
        IPedidoRepository Pedido { get; }
        IPedidoCardapioRepository PedidoCardapio { get; }
        IPedidoGrupoEntregaRepository PedidoGrupoEntrega { get; }
        IPedidoImpressaoRepository PedidoImpressao { get; }
        /// <summary>
        /// The item summary and main-item sum queries are declared on IPedidoItemCmdRepository,
        /// reached through the command unit's PedidoItemCmd.
        /// </summary>
        IPedidoItemRepository PedidoItem { get; }
        IPedidoOrigemRepository PedidoOrigem { get; }
        IPedidoUtmRepository PedidoUtm { get; }
        IPedidoSenhaRepository PedidoSenha { get; }
        IPosRepository Pos { get; }
        IProdutoRepository Produto { get; }
        IProdutoDetalheRepository ProdutoDetalhe { get; }
        IProdutoDetalheComplementoRepository ProdutoDetalheComplemento { get; }
        IProdutoDetalheWizardRepository ProdutoDetalheWizard { get; }
        IProdutoFichaRepository ProdutoFicha { get; }
        IProdutoPersonalizadoRepository ProdutoPersonalizado { get; }
        IProdutoTamanhoRepository ProdutoTamanho { get; }
        IPromocaoRepository Promocao { get; }
        IPromocaoAgendaRepository PromocaoAgenda { get; }
        IPromocaoProdutoDetalheRepository PromocaoProdutoDetalhe { get; }
        ISolicitacaoPagamentoRepository SolicitacaoPagamento { get; }
        ITaxaEntregaRepository TaxaEntrega { get; }
        ITefAdquirenteRepository TefAdquirente { get; }
        ITipoEntregaRepository TipoEntrega { get; }
        ISituacaoBackupRepository SituacaoBackup { get; }
        IUnidadeComercializacaoRepository UnidadeComercializacao { get; }
        IUsuarioRepository Usuario { get; }
        IUtilRepository Util { get; }
        IWizardRepository Wizard { get; }
        IWizardPerguntaRepository WizardPergunta { get; }
        IWizardOpcaoRepository WizardOpcao { get; }

        ICrmCampanhaImagemRepository CrmCampanhaImagem { get; }
        /// <summary>
        /// The command unit also has a FilaSincronizacao property, typed
        /// IFilaSincronizacaoCmdRepository, so the property name alone does not show which unit a
        /// call reached.
        /// </summary>
        IFilaSincronizacaoRepository FilaSincronizacao { get; }
        /// <summary>
        /// The class constraint limits T to reference types, so a struct cannot be passed. T is
        /// inferred from the argument, as in Detach(pedido).
        /// </summary>
        void Detach<T>(T entidade) where T : class;
        /// <summary>
        /// Unlike Detach&lt;T&gt;, it takes no entity, so the implementation alone decides what it
        /// acts on.
        /// </summary>
        void DetachPendingInserts();

    }
}
