/*
 * Gathers the consumer services' repositories behind one object that wraps a single
 * ConsumerContext handed in at construction. Each repository property builds its concrete
 * repository on first read and passes it that same Context. It caches the instance in a private
 * field and returns the cached one on every later read, so all repositories of one unit of work
 * share one change tracker. Two helper methods remove entities that are pending insertion from
 * that tracker: one removes all of them, the other a single entity. Neither touches entities in
 * any other state. No repository is built until asked for, so a caller creates only the ones it
 * reads.
 */
using Consumer.ServiceAbstractions.Repositories;
using Consumer.ServiceAbstractions.Services;
using Consumer.Services.Infra.Repositories;
using CALVONO.Common.Data.EF.Patterns.V2;
using CALVONO.Consumer.Data.Context;
using System.Data.Entity;
using System.Linq;

namespace Consumer.Services.Infra
{
    /// <summary>
    /// The base class supplies the Context property used throughout. This class adds only the
    /// lazily built repository accessors and the two detach helpers, and it satisfies
    /// IConsumerUnitOfWork through them.
    /// </summary>
    public class ConsumerUnitOfWork : EFUnitOfWork<ConsumerContext>, IConsumerUnitOfWork
    {
        /// <summary>
        /// Backing fields for the repository properties below. Each starts as null and is assigned
        /// only inside its own property's getter, on the first read. A field therefore stays null
        /// for the whole life of the unit of work if its property is never used.
        /// </summary>
        private IAcessoRepository repAcesso;
        private IAgendaRepository repAgenda;
        private IAgendaDiaRepository repAgendaDia;
        private IAparenciaRepository repAparencia;
        private IAppRepository repApp;
        private IAppDeliveryConfigRepository repAppDeliveryConfig;
        private ICaixaRepository repCaixa;
        private ICaixaOperacaoRepository repCaixaOperacao;
        private ICampanhaRepository repCampanha;
        private ICampanhaContatoRepository repCampanhaContato;
        private ICampanhaExtratoRepository repCampanhaExtrato;
        private ICanalEnvioRepository repCanalEnvio;
        private ICategoriaContaRepository repCategoriaConta;
        private IClienteIntegracaoRepository repClienteIntegracao;
        private IClienteOrigemRepository repClienteOrigem;
        private IComboItemRepository repComboItem;
        private IComboItemOpcaoRepository repComboItemOpcao;
        private IConnectConfigRepository repConnectConfig;
        private IConfigRepository repConfig;
        private IConfigIcmsRepository repConfigIcms;
        private IConfigLocalRepository repConfigLocal;
        private IConfigNfceRepository repConfigNfce;
        private IConfigEstacaoRepository repConfigEstacao;
        private IConfiguracaoRepository repConfiguracao;
        private IConfiguracaoTextoRepository repConfiguracaoTexto;
        private IContaCorrenteRepository repContaCorrente;
        private IContaPagarRepository repContaPagar;
        private IContatoConsolidadoRepository repContatoConsolidado;
        private IContatoRepository repContato;
        private ICrmCampanhaRepository repCrmCampanha;
        private ICrmCampanhaClienteRepository repCrmCampanhaCliente;
        private ICrmCampanhaEnvioRepository repCrmCampanhaEnvio;
        private ICrmCampanhaImagemRepository repCrmCampanhaImagem;
        private ICrmClienteRepository repCrmCliente;
        private ICrmSegmentoRepository repCrmSegmento;
        private ICrmSegmentoConfigRepository repCrmSegmentoConfig;
        private ICrmStatusCampanhaRepository repCrmStatusCampanha;
        private ICrmTipoCampanhaRepository repCrmTipoCampanha;
        private ICupomRepository repCupom;
        private ICupomAgendaRepository repCupomAgenda;
        private IDbRepository repDb;
        private IDeliveryRepository repDelivery;
        private IEnderecoRepository repEndereco;
        private IEstacaoRepository repEstacao;
        /// <summary>
        /// This field is named repEstoque, not after its property. It backs EstoqueMovimentacao,
        /// and that getter is the only place it is read or assigned.
        /// </summary>
        private IEstoqueMovimentacaoRepository repEstoque;
        private IEtiquetaRepository repEtiqueta;
        private IFormaPagamentoRepository repFormaPagamento;
        private IFormaPagamentoPrazoRepository repFormaPagamentoPrazo;
        private IFilaMensagemRepository repFilaMensagem;
        private IFilaSincronizacaoRepository repFilaSincronizacao;
        private IHistoricoBackupRepository repHistoricoBackup;
        private IIFoodPedidoRepository repIFoodPedido;
        private IIFoodPedidoEventoRepository repIFoodPedidoEvento;
        private IItemPedidoFichaRepository repItemPedidoFicha;
        private IItemPedidoTransfRepository repItemPedidoTransf;
        private IItemPedidoWizardOpcaoRepository repItemPedidoWizardOpcao;
        private IKeyDataRepository repKeyData;
        private ILogRepository repLog;
        private ILogGeralRepository repLogGeral;
        private IMeldaNiaPedidoRepository repMeldaNiaPedido;
        private IMesaComandaBloqueadaRepository repMesaComandaBloqueada;
        private INfceRepository repNfce;
        private INfeRepository repNfe;
        private INFXmlRepository repNFXml;
        private INotificacaoRepository repNotificacao;
        private INotificacaoLeituraRepository repNotificacaoLeitura;
        private IObservacaoRepository repObservacao;
        private IPagamentoRepository repPagamento;
        private IPagamentoPrevistoRepository repPagamentoPrevisto;
        private IPedidoRepository repPedido;
        private IPedidoCardapioRepository repPedidoCardapio;
        private IPedidoGrupoEntregaRepository repPedidoGrupoEntrega;
        private IPedidoImpressaoRepository repPedidoImpressao;
        private IPedidoItemRepository repPedidoItem;
        private IPedidoOrigemRepository repPedidoOrigem;
        private IPedidoUtmRepository repPedidoUtm;
        private IPedidoSenhaRepository repPedidoSenha;
        private IPosRepository repPos;
        private IProdutoRepository repProduto;
        private IProdutoDetalheRepository repProdutoDetalhe;
        private IProdutoDetalheComplementoRepository repProdutoDetalheComplemento;
        private IProdutoDetalheWizardRepository repProdutoDetalheWizard;
        private IProdutoFichaRepository repProdutoFicha;
        private IProdutoPersonalizadoRepository repProdutoPersonalizado;
        private IProdutoTamanhoRepository repProdutoTamanho;
        private IPromocaoRepository repPromocao;
        private IPromocaoAgendaRepository repPromocaoAgenda;
        private IPromocaoProdutoDetalheRepository repPromocaoProdutoDetalhe;
        private ISolicitacaoPagamentoRepository repSolicitacaoPagamento;
        private ITaxaEntregaRepository repTaxaEntrega;
        private ITefAdquirenteRepository repTefAdquirente;
        private ITipoEntregaRepository repTipoEntrega;
        private ISituacaoBackupRepository repSituacaoBackup;
        private IUnidadeComercializacaoRepository repUnidadeComercializacao;
        private IUsuarioRepository repUsuario;
        private IUtilRepository repUtil;
        private IWizardRepository repWizard;
        private IWizardPerguntaRepository repWizardPergunta;
        private IWizardOpcaoRepository repWizardOpcao;
        /// <summary>
        /// The context comes from the caller and goes straight to the base class. Every repository
        /// created later receives this same instance through Context, and that sharing is what lets
        /// their tracked entities live in one change tracker.
        /// </summary>
        public ConsumerUnitOfWork(ConsumerContext context) : base(context) { }

        /// <summary>
        /// Makes the context forget every entity still waiting to be inserted, so a later save
        /// through this context will not insert them. Suppose three added and two modified entities
        /// are tracked: the three become Detached, and the two modified ones stay queued for
        /// update. With nothing pending, the loop runs zero times.
        /// </summary>
        public void DetachPendingInserts()
        {
            // ToList snapshots the Added entries before any state changes. Changing State while
            // still enumerating the tracker's Entries could alter the sequence being read. Entries
            // that are Unchanged, Modified or Deleted are filtered out here and stay tracked as
            // they were.
            var pendingEntries = Context.ChangeTracker.Entries().Where(e => e.State == EntityState.Added).ToList();
            foreach (var entry in pendingEntries)
                entry.State = EntityState.Detached;
        }

        /// <summary>
        /// Drops one entity from the context only when it is pending insertion. An entity that is
        /// unchanged, modified or deleted keeps its state, so this call cannot cancel an update or
        /// a delete already recorded.
        /// </summary>
        public void Detach<T>(T entidade) where T : class
        {
            // A null argument is ignored instead of being passed to Context.Entry, which rejects
            // null with an exception.
            if (entidade == null) return;

            // For an entity the context is not tracking, Entry reports the Detached state, so the
            // check below leaves it unchanged. Calling this on an untracked object is therefore
            // harmless.
            var entry = Context.Entry(entidade);
            if (entry.State == EntityState.Added)
                entry.State = EntityState.Detached;
        }

        #region Repositories
        /// <summary>
        /// This is the first accessor in the region, and each one follows the same pattern: check
        /// its backing field, construct the repository with Context if the field is null, then
        /// return the cached object.
        /// </summary>
        public IAcessoRepository Acesso
        {
            get
            {
                // This null check is what makes the instance reusable. Without it, each read would
                // build a fresh repository over the same context, and any state a repository
                // instance holds would be lost between reads.
                if (repAcesso == null)
                    repAcesso = new AcessoRepository(Context);
                return repAcesso;
            }
        }

        /// <summary>
        /// Returns the same AgendaRepository for as long as this unit of work lives. A different
        /// ConsumerUnitOfWork gets its own instance, built over whatever context that one was
        /// given.
        /// </summary>
        public IAgendaRepository Agenda
        {
            get
            {
                if (repAgenda == null)
                    repAgenda = new AgendaRepository(Context);
                return repAgenda;
            }
        }

        /// <summary>
        /// Reading this property is enough to create the repository. Its only constructor argument
        /// here is the shared Context, so creation does not depend on any other repository having
        /// been read first.
        /// </summary>
        public IAgendaDiaRepository AgendaDia
        {
            get
            {
                if (repAgendaDia == null)
                    repAgendaDia = new AgendaDiaRepository(Context);
                return repAgendaDia;
            }
        }

        /// <summary>
        /// Reads after the first return the stored field, so repeated access in a loop costs only
        /// one null comparison each time.
        /// </summary>
        public IAparenciaRepository Aparencia
        {
            get
            {
                if (repAparencia == null)
                    repAparencia = new AparenciaRepository(Context);
                return repAparencia;
            }
        }

        /// <summary>
        /// App and AppDeliveryConfig are built independently. Reading one does not create the
        /// other, and each keeps its own cached field.
        /// </summary>
        public IAppRepository App
        {
            get
            {
                if (repApp == null)
                    repApp = new AppRepository(Context);
                return repApp;
            }
        }

        public IAppDeliveryConfigRepository AppDeliveryConfig
        {
            get
            {
                if (repAppDeliveryConfig == null)
                    repAppDeliveryConfig = new AppDeliveryConfigRepository(Context);
                return repAppDeliveryConfig;
            }
        }

        /// <summary>
        /// CaixaRepository receives the same Context as CaixaOperacao below. Anything either one
        /// attaches to or adds to that context is seen by the one change tracker.
        /// </summary>
        public ICaixaRepository Caixa
        {
            get
            {
                if (repCaixa == null)
                    repCaixa = new CaixaRepository(Context);
                return repCaixa;
            }
        }

        public ICaixaOperacaoRepository CaixaOperacao
        {
            get
            {
                if (repCaixaOperacao == null)
                    repCaixaOperacao = new CaixaOperacaoRepository(Context);
                return repCaixaOperacao;
            }
        }

        /// <summary>
        /// Campanha, CampanhaContato and CampanhaExtrato each get separate instances over the
        /// single Context, so work spanning all three stays within one unit of work.
        /// </summary>
        public ICampanhaRepository Campanha
        {
            get
            {
                if (repCampanha == null)
                    repCampanha = new CampanhaRepository(Context);
                return repCampanha;
            }
        }

        public ICampanhaContatoRepository CampanhaContato
        {
            get
            {
                if (repCampanhaContato == null)
                    repCampanhaContato = new CampanhaContatoRepository(Context);
                return repCampanhaContato;
            }
        }

        public ICampanhaExtratoRepository CampanhaExtrato
        {
            get
            {
                if (repCampanhaExtrato == null)
                    repCampanhaExtrato = new CampanhaExtratoRepository(Context);
                return repCampanhaExtrato;
            }
        }


        /// <summary>
        /// The getter assigns the field before returning it. A second read therefore finds it
        /// non-null and skips construction.
        /// </summary>
        public ICanalEnvioRepository CanalEnvio
        {
            get
            {
                if (repCanalEnvio == null)
                    repCanalEnvio = new CanalEnvioRepository(Context);
                return repCanalEnvio;
            }
        }

        public ICategoriaContaRepository CategoriaConta
        {
            get
            {
                if (repCategoriaConta == null)
                    repCategoriaConta = new CategoriaContaRepository(Context);
                return repCategoriaConta;
            }
        }

        /// <summary>
        /// Returned through its interface type. Callers depend only on
        /// IClienteIntegracaoRepository, and the concrete ClienteIntegracaoRepository is chosen
        /// here alone.
        /// </summary>
        public IClienteIntegracaoRepository ClienteIntegracao
        {
            get
            {
                if (repClienteIntegracao == null)
                    repClienteIntegracao = new ClienteIntegracaoRepository(Context);
                return repClienteIntegracao;
            }
        }

        public IClienteOrigemRepository ClienteOrigem
        {
            get
            {
                if (repClienteOrigem == null)
                    repClienteOrigem = new ClienteOrigemRepository(Context);
                return repClienteOrigem;
            }
        }

        /// <summary>
        /// ComboItem and ComboItemOpcao follow the same pattern, one cached field each. Neither
        /// getter looks at the other's field.
        /// </summary>
        public IComboItemRepository ComboItem
        {
            get
            {
                if (repComboItem == null)
                    repComboItem = new ComboItemRepository(Context);
                return repComboItem;
            }
        }

        public IComboItemOpcaoRepository ComboItemOpcao
        {
            get
            {
                if (repComboItemOpcao == null)
                    repComboItemOpcao = new ComboItemOpcaoRepository(Context);
                return repComboItemOpcao;
            }
        }

        public IConnectConfigRepository ConnectConfig
        {
            get
            {
                if (repConnectConfig == null)
                    repConnectConfig = new ConnectConfigRepository(Context);
                return repConnectConfig;
            }
        }

        /// <summary>
        /// Config, ConfigIcms, ConfigLocal, ConfigNfce and ConfigEstacao are five separate
        /// accessors with five separate fields. Reading one never creates another.
        /// </summary>
        public IConfigRepository Config
        {
            get
            {
                if (repConfig == null)
                    repConfig = new ConfigRepository(Context);
                return repConfig;
            }
        }

        public IConfigIcmsRepository ConfigIcms
        {
            get
            {
                if (repConfigIcms == null)
                    repConfigIcms = new ConfigIcmsRepository(Context);
                return repConfigIcms;
            }
        }

        public IConfigLocalRepository ConfigLocal
        {
            get
            {
                if (repConfigLocal == null)
                    repConfigLocal = new ConfigLocalRepository(Context);
                return repConfigLocal;
            }
        }

        public IConfigNfceRepository ConfigNfce
        {
            get
            {
                if (repConfigNfce == null)
                    repConfigNfce = new ConfigNfceRepository(Context);
                return repConfigNfce;
            }
        }

        public IConfigEstacaoRepository ConfigEstacao
        {
            get
            {
                if (repConfigEstacao == null)
                    repConfigEstacao = new ConfigEstacaoRepository(Context);
                return repConfigEstacao;
            }
        }

        /// <summary>
        /// Configuracao and ConfiguracaoTexto are distinct from the Config accessors above. Each
        /// has its own field and concrete repository type.
        /// </summary>
        public IConfiguracaoRepository Configuracao
        {
            get
            {
                if (repConfiguracao == null)
                    repConfiguracao = new ConfiguracaoRepository(Context);
                return repConfiguracao;
            }
        }

        public IConfiguracaoTextoRepository ConfiguracaoTexto
        {
            get
            {
                if (repConfiguracaoTexto == null)
                    repConfiguracaoTexto = new ConfiguracaoTextoRepository(Context);
                return repConfiguracaoTexto;
            }
        }

        /// <summary>
        /// The instance is created with this unit of work's Context, not a new one. Disposing or
        /// replacing that context is outside this getter, which never builds a context of its own.
        /// </summary>
        public IContaCorrenteRepository ContaCorrente
        {
            get
            {
                if (repContaCorrente == null)
                    repContaCorrente = new ContaCorrenteRepository(Context);
                return repContaCorrente;
            }
        }

        public IContaPagarRepository ContaPagar
        {
            get
            {
                if (repContaPagar == null)
                    repContaPagar = new ContaPagarRepository(Context);
                return repContaPagar;
            }
        }

        /// <summary>
        /// ContatoConsolidado and Contato are separate repositories. Both share Context, so
        /// entities added through either of them are among those DetachPendingInserts would detach.
        /// </summary>
        public IContatoConsolidadoRepository ContatoConsolidado
        {
            get
            {
                if (repContatoConsolidado == null)
                    repContatoConsolidado = new ContatoConsolidadoRepository(Context);
                return repContatoConsolidado;
            }
        }

        public IContatoRepository Contato
        {
            get
            {
                if (repContato == null)
                    repContato = new ContatoRepository(Context);
                return repContato;
            }
        }

        /// <summary>
        /// First of the Crm accessors. Each Crm repository is created on demand, so a caller that
        /// reads only CrmCliente builds just that one.
        /// </summary>
        public ICrmCampanhaRepository CrmCampanha
        {
            get
            {
                if (repCrmCampanha == null)
                    repCrmCampanha = new CrmCampanhaRepository(Context);
                return repCrmCampanha;
            }
        }

        public ICrmCampanhaClienteRepository CrmCampanhaCliente
        {
            get
            {
                if (repCrmCampanhaCliente == null)
                    repCrmCampanhaCliente = new CrmCampanhaClienteRepository(Context);
                return repCrmCampanhaCliente;
            }
        }

        /// <summary>
        /// Once created, this instance is returned unchanged for every later read. Nothing in this
        /// class resets the field to null.
        /// </summary>
        public ICrmCampanhaEnvioRepository CrmCampanhaEnvio
        {
            get
            {
                if (repCrmCampanhaEnvio == null)
                    repCrmCampanhaEnvio = new CrmCampanhaEnvioRepository(Context);
                return repCrmCampanhaEnvio;
            }
        }

        public ICrmCampanhaImagemRepository CrmCampanhaImagem
        {
            get
            {
                if (repCrmCampanhaImagem == null)
                    repCrmCampanhaImagem = new CrmCampanhaImagemRepository(Context);
                return repCrmCampanhaImagem;
            }
        }

        public ICrmClienteRepository CrmCliente
        {
            get
            {
                if (repCrmCliente == null)
                    repCrmCliente = new CrmClienteRepository(Context);
                return repCrmCliente;
            }
        }

        public ICrmSegmentoRepository CrmSegmento
        {
            get
            {
                if (repCrmSegmento == null)
                    repCrmSegmento = new CrmSegmentoRepository(Context);
                return repCrmSegmento;
            }
        }

        /// <summary>
        /// CrmSegmentoConfig is cached apart from CrmSegmento, so reading it alone does not
        /// construct the segment repository.
        /// </summary>
        public ICrmSegmentoConfigRepository CrmSegmentoConfig
        {
            get
            {
                if (repCrmSegmentoConfig == null)
                    repCrmSegmentoConfig = new CrmSegmentoConfigRepository(Context);
                return repCrmSegmentoConfig;
            }
        }

        public ICrmStatusCampanhaRepository CrmStatusCampanha
        {
            get
            {
                if (repCrmStatusCampanha == null)
                    repCrmStatusCampanha = new CrmStatusCampanhaRepository(Context);
                return repCrmStatusCampanha;
            }
        }

        public ICrmTipoCampanhaRepository CrmTipoCampanha
        {
            get
            {
                if (repCrmTipoCampanha == null)
                    repCrmTipoCampanha = new CrmTipoCampanhaRepository(Context);
                return repCrmTipoCampanha;
            }
        }

        /// <summary>
        /// Cupom and CupomAgenda each hold their own cached repository. Both are built with the
        /// same Context argument.
        /// </summary>
        public ICupomRepository Cupom
        {
            get
            {
                if (repCupom == null)
                    repCupom = new CupomRepository(Context);
                return repCupom;
            }
        }

        public ICupomAgendaRepository CupomAgenda
        {
            get
            {
                if (repCupomAgenda == null)
                    repCupomAgenda = new CupomAgendaRepository(Context);
                return repCupomAgenda;
            }
        }

        /// <summary>
        /// Db is built exactly like the entity repositories, with the shared Context as its only
        /// argument. It is cached and returned the same way.
        /// </summary>
        public IDbRepository Db
        {
            get
            {
                if (repDb == null)
                    repDb = new DbRepository(Context);
                return repDb;
            }
        }

        /// <summary>
        /// Repeated reads of Delivery during one operation yield the same object, so code can fetch
        /// it freely rather than storing it in a local variable.
        /// </summary>
        public IDeliveryRepository Delivery
        {
            get
            {
                if (repDelivery == null)
                    repDelivery = new DeliveryRepository(Context);
                return repDelivery;
            }
        }

        public IEnderecoRepository Endereco
        {
            get
            {
                if (repEndereco == null)
                    repEndereco = new EnderecoRepository(Context);
                return repEndereco;
            }
        }

        /// <summary>
        /// Estacao has its own field, repEstacao, separate from the ConfigEstacao accessor above.
        /// </summary>
        public IEstacaoRepository Estacao
        {
            get
            {
                if (repEstacao == null)
                    repEstacao = new EstacaoRepository(Context);
                return repEstacao;
            }
        }

        /// <summary>
        /// The property name differs from its backing field; the getter reads and writes
        /// repEstoque, declared with the other fields.
        /// </summary>
        public IEstoqueMovimentacaoRepository EstoqueMovimentacao
        {
            get
            {
                // When adding or renaming fields, this getter must keep pointing at repEstoque.
                // Otherwise the cache would never fill, and a new repository would be built on
                // every read.
                if (repEstoque == null)
                    repEstoque = new EstoqueMovimentacaoRepository(Context);
                return repEstoque;
            }
        }

        public IEtiquetaRepository Etiqueta
        {
            get
            {
                if (repEtiqueta == null)
                    repEtiqueta = new EtiquetaRepository(Context);
                return repEtiqueta;
            }
        }

        /// <summary>
        /// FormaPagamento and FormaPagamentoPrazo are cached separately. Both receive the one
        /// Context, so their changes sit in the same tracker.
        /// </summary>
        public IFormaPagamentoRepository FormaPagamento
        {
            get
            {
                if (repFormaPagamento == null)
                    repFormaPagamento = new FormaPagamentoRepository(Context);
                return repFormaPagamento;
            }
        }

        public IFormaPagamentoPrazoRepository FormaPagamentoPrazo
        {
            get
            {
                if (repFormaPagamentoPrazo == null)
                    repFormaPagamentoPrazo = new FormaPagamentoPrazoRepository(Context);
                return repFormaPagamentoPrazo;
            }
        }

        /// <summary>
        /// FilaMensagem and FilaSincronizacao are independent lazy accessors. Creating one leaves
        /// the other's field null.
        /// </summary>
        public IFilaMensagemRepository FilaMensagem
        {
            get
            {
                if (repFilaMensagem == null)
                    repFilaMensagem = new FilaMensagemRepository(Context);
                return repFilaMensagem;
            }
        }

        public IFilaSincronizacaoRepository FilaSincronizacao
        {
            get
            {
                if (repFilaSincronizacao == null)
                    repFilaSincronizacao = new FilaSincronizacaoRepository(Context);
                return repFilaSincronizacao;
            }
        }

        public IHistoricoBackupRepository HistoricoBackup
        {
            get
            {
                if (repHistoricoBackup == null)
                    repHistoricoBackup = new HistoricoBackupRepository(Context);
                return repHistoricoBackup;
            }
        }

        /// <summary>
        /// The interface name IIFoodPedidoRepository is used as declared. The getter follows the
        /// same null-check-then-construct pattern as the rest.
        /// </summary>
        public IIFoodPedidoRepository IFoodPedido
        {
            get
            {
                if (repIFoodPedido == null)
                    repIFoodPedido = new IFoodPedidoRepository(Context);
                return repIFoodPedido;
            }
        }

        public IIFoodPedidoEventoRepository IFoodPedidoEvento
        {
            get
            {
                if (repIFoodPedidoEvento == null)
                    repIFoodPedidoEvento = new IFoodPedidoEventoRepository(Context);
                return repIFoodPedidoEvento;
            }
        }

        /// <summary>
        /// The three ItemPedido accessors each build their own repository over Context on first
        /// read and reuse it afterwards.
        /// </summary>
        public IItemPedidoFichaRepository ItemPedidoFicha
        {
            get
            {
                if (repItemPedidoFicha == null)
                    repItemPedidoFicha = new ItemPedidoFichaRepository(Context);
                return repItemPedidoFicha;
            }
        }

        public IItemPedidoTransfRepository ItemPedidoTransf
        {
            get
            {
                if (repItemPedidoTransf == null)
                    repItemPedidoTransf = new ItemPedidoTransfRepository(Context);
                return repItemPedidoTransf;
            }
        }

        public IItemPedidoWizardOpcaoRepository ItemPedidoWizardOpcao
        {
            get
            {
                if (repItemPedidoWizardOpcao == null)
                    repItemPedidoWizardOpcao = new ItemPedidoWizardOpcaoRepository(Context);
                return repItemPedidoWizardOpcao;
            }
        }

        public IKeyDataRepository KeyData
        {
            get
            {
                if (repKeyData == null)
                    repKeyData = new KeyDataRepository(Context);
                return repKeyData;
            }
        }

        /// <summary>
        /// Log and LogGeral are separate repositories with separate fields. Entities added through
        /// either share the context with everything else here, so DetachPendingInserts would drop
        /// them too if they are still in the Added state.
        /// </summary>
        public ILogRepository Log
        {
            get
            {
                if (repLog == null)
                    repLog = new LogRepository(Context);
                return repLog;
            }
        }

        public ILogGeralRepository LogGeral
        {
            get
            {
                if (repLogGeral == null)
                    repLogGeral = new LogGeralRepository(Context);
                return repLogGeral;
            }
        }

        /// <summary>
        /// Built and cached on first use like the others; the concrete type name is taken as
        /// declared.
        /// </summary>
        public IMeldaNiaPedidoRepository MeldaNiaPedido
        {
            get
            {
                if (repMeldaNiaPedido == null)
                    repMeldaNiaPedido = new MeldaNiaPedidoRepository(Context);
                return repMeldaNiaPedido;
            }
        }

        public IMesaComandaBloqueadaRepository MesaComandaBloqueada
        {
            get
            {
                if (repMesaComandaBloqueada == null)
                    repMesaComandaBloqueada = new MesaComandaBloqueadaRepository(Context);
                return repMesaComandaBloqueada;
            }
        }

        /// <summary>
        /// Nfce, Nfe and NFXml each keep their own cached instance. All three are constructed with
        /// the same Context.
        /// </summary>
        public INfceRepository Nfce
        {
            get
            {
                if (repNfce == null)
                    repNfce = new NfceRepository(Context);
                return repNfce;
            }
        }

        public INfeRepository Nfe
        {
            get
            {
                if (repNfe == null)
                    repNfe = new NfeRepository(Context);
                return repNfe;
            }
        }

        public INFXmlRepository NFXml
        {
            get
            {
                if (repNFXml == null)
                    repNFXml = new NFXmlRepository(Context);
                return repNFXml;
            }
        }

        public INotificacaoRepository Notificacao
        {
            get
            {
                if (repNotificacao == null)
                    repNotificacao = new NotificacaoRepository(Context);
                return repNotificacao;
            }
        }

        /// <summary>
        /// NotificacaoLeitura is independent of Notificacao. Reading it first creates only this
        /// repository.
        /// </summary>
        public INotificacaoLeituraRepository NotificacaoLeitura
        {
            get
            {
                if (repNotificacaoLeitura == null)
                    repNotificacaoLeitura = new NotificacaoLeituraRepository(Context);
                return repNotificacaoLeitura;
            }
        }

        public IObservacaoRepository Observacao
        {
            get
            {
                if (repObservacao == null)
                    repObservacao = new ObservacaoRepository(Context);
                return repObservacao;
            }
        }

        /// <summary>
        /// Pagamento and PagamentoPrevisto are built separately. A caller working with both still
        /// uses one change tracker, because both receive the same Context.
        /// </summary>
        public IPagamentoRepository Pagamento
        {
            get
            {
                if (repPagamento == null)
                    repPagamento = new PagamentoRepository(Context);
                return repPagamento;
            }
        }

        public IPagamentoPrevistoRepository PagamentoPrevisto
        {
            get
            {
                if (repPagamentoPrevisto == null)
                    repPagamentoPrevisto = new PagamentoPrevistoRepository(Context);
                return repPagamentoPrevisto;
            }
        }

        /// <summary>
        /// First of the Pedido accessors. Each Pedido repository is its own lazily created
        /// instance, reused for all later reads on this unit of work.
        /// </summary>
        public IPedidoRepository Pedido
        {
            get
            {
                if (repPedido == null)
                    repPedido = new PedidoRepository(Context);
                return repPedido;
            }
        }

        public IPedidoCardapioRepository PedidoCardapio
        {
            get
            {
                if (repPedidoCardapio == null)
                    repPedidoCardapio = new PedidoCardapioRepository(Context);
                return repPedidoCardapio;
            }
        }

        public IPedidoGrupoEntregaRepository PedidoGrupoEntrega
        {
            get
            {
                if (repPedidoGrupoEntrega == null)
                    repPedidoGrupoEntrega = new PedidoGrupoEntregaRepository(Context);
                return repPedidoGrupoEntrega;
            }
        }
        /// <summary>
        /// PedidoImpressao follows the same lazy pattern as PedidoGrupoEntrega just above it, with
        /// its own backing field.
        /// </summary>
        public IPedidoImpressaoRepository PedidoImpressao
        {
            get
            {
                if (repPedidoImpressao == null)
                    repPedidoImpressao = new PedidoImpressaoRepository(Context);
                return repPedidoImpressao;
            }
        }

        public IPedidoItemRepository PedidoItem
        {
            get
            {
                if (repPedidoItem == null)
                    repPedidoItem = new PedidoItemRepository(Context);
                return repPedidoItem;
            }
        }

        public IPedidoOrigemRepository PedidoOrigem
        {
            get
            {
                if (repPedidoOrigem == null)
                    repPedidoOrigem = new PedidoOrigemRepository(Context);
                return repPedidoOrigem;
            }
        }

        public IPedidoUtmRepository PedidoUtm
        {
            get
            {
                if (repPedidoUtm == null)
                    repPedidoUtm = new PedidoUtmRepository(Context);
                return repPedidoUtm;
            }
        }

        /// <summary>
        /// PedidoSenha is cached in repPedidoSenha and returned unchanged on every read after the
        /// first.
        /// </summary>
        public IPedidoSenhaRepository PedidoSenha
        {
            get
            {
                if (repPedidoSenha == null)
                    repPedidoSenha = new PedidoSenhaRepository(Context);
                return repPedidoSenha;
            }
        }

        public IPosRepository Pos
        {
            get
            {
                if (repPos == null)
                    repPos = new PosRepository(Context);
                return repPos;
            }
        }

        /// <summary>
        /// First of the Produto accessors. ProdutoDetalhe and its Complemento and Wizard variants
        /// below each have their own field and are not created by this one.
        /// </summary>
        public IProdutoRepository Produto
        {
            get
            {
                if (repProduto == null)
                    repProduto = new ProdutoRepository(Context);
                return repProduto;
            }
        }

        public IProdutoDetalheRepository ProdutoDetalhe
        {
            get
            {
                if (repProdutoDetalhe == null)
                    repProdutoDetalhe = new ProdutoDetalheRepository(Context);
                return repProdutoDetalhe;
            }
        }

        public IProdutoDetalheComplementoRepository ProdutoDetalheComplemento
        {
            get
            {
                if (repProdutoDetalheComplemento == null)
                    repProdutoDetalheComplemento = new ProdutoDetalheComplementoRepository(Context);
                return repProdutoDetalheComplemento;
            }
        }

        public IProdutoDetalheWizardRepository ProdutoDetalheWizard
        {
            get
            {
                if (repProdutoDetalheWizard == null)
                    repProdutoDetalheWizard = new ProdutoDetalheWizardRepository(Context);
                return repProdutoDetalheWizard;
            }
        }

        public IProdutoFichaRepository ProdutoFicha
        {
            get
            {
                if (repProdutoFicha == null)
                    repProdutoFicha = new ProdutoFichaRepository(Context);
                return repProdutoFicha;
            }
        }

        /// <summary>
        /// ProdutoPersonalizado gets its own instance over the shared Context. Reading it does not
        /// construct Produto or any other Produto repository.
        /// </summary>
        public IProdutoPersonalizadoRepository ProdutoPersonalizado
        {
            get
            {
                if (repProdutoPersonalizado == null)
                    repProdutoPersonalizado = new ProdutoPersonalizadoRepository(Context);
                return repProdutoPersonalizado;
            }
        }

        public IProdutoTamanhoRepository ProdutoTamanho
        {
            get
            {
                if (repProdutoTamanho == null)
                    repProdutoTamanho = new ProdutoTamanhoRepository(Context);
                return repProdutoTamanho;
            }
        }

        /// <summary>
        /// Promocao, PromocaoAgenda and PromocaoProdutoDetalhe are three separately cached
        /// repositories, each built only when its own property is read.
        /// </summary>
        public IPromocaoRepository Promocao
        {
            get
            {
                if (repPromocao == null)
                    repPromocao = new PromocaoRepository(Context);
                return repPromocao;
            }
        }

        public IPromocaoAgendaRepository PromocaoAgenda
        {
            get
            {
                if (repPromocaoAgenda == null)
                    repPromocaoAgenda = new PromocaoAgendaRepository(Context);
                return repPromocaoAgenda;
            }
        }

        public IPromocaoProdutoDetalheRepository PromocaoProdutoDetalhe
        {
            get
            {
                if (repPromocaoProdutoDetalhe == null)
                    repPromocaoProdutoDetalhe = new PromocaoProdutoDetalheRepository(Context);
                return repPromocaoProdutoDetalhe;
            }
        }

        /// <summary>
        /// SolicitacaoPagamento is separate from Pagamento and PagamentoPrevisto, with its own
        /// field and concrete type.
        /// </summary>
        public ISolicitacaoPagamentoRepository SolicitacaoPagamento
        {
            get
            {
                if (repSolicitacaoPagamento == null)
                    repSolicitacaoPagamento = new SolicitacaoPagamentoRepository(Context);
                return repSolicitacaoPagamento;
            }
        }

        public ITaxaEntregaRepository TaxaEntrega
        {
            get
            {
                if (repTaxaEntrega == null)
                    repTaxaEntrega = new TaxaEntregaRepository(Context);
                return repTaxaEntrega;
            }
        }

        /// <summary>
        /// TefAdquirente is built with Context on first access. Later reads return that same
        /// instance.
        /// </summary>
        public ITefAdquirenteRepository TefAdquirente
        {
            get
            {
                if (repTefAdquirente == null)
                    repTefAdquirente = new TefAdquirenteRepository(Context);
                return repTefAdquirente;
            }
        }

        public ITipoEntregaRepository TipoEntrega
        {
            get
            {
                if (repTipoEntrega == null)
                    repTipoEntrega = new TipoEntregaRepository(Context);
                return repTipoEntrega;
            }
        }

        /// <summary>
        /// SituacaoBackup sits apart from HistoricoBackup. Each has its own cached field and is
        /// created independently.
        /// </summary>
        public ISituacaoBackupRepository SituacaoBackup
        {
            get
            {
                if (repSituacaoBackup == null)
                    repSituacaoBackup = new SituacaoBackupRepository(Context);
                return repSituacaoBackup;
            }
        }

        public IUnidadeComercializacaoRepository UnidadeComercializacao
        {
            get
            {
                if (repUnidadeComercializacao == null)
                    repUnidadeComercializacao = new UnidadeComercializacaoRepository(Context);
                return repUnidadeComercializacao;
            }
        }

        /// <summary>
        /// Usuario follows the same pattern. One instance per unit of work is created on first read
        /// and shared by all later readers of this property.
        /// </summary>
        public IUsuarioRepository Usuario
        {
            get
            {
                if (repUsuario == null)
                    repUsuario = new UsuarioRepository(Context);
                return repUsuario;
            }
        }

        /// <summary>
        /// Util, like Db, is built only from the shared Context and cached the same way as the
        /// entity repositories.
        /// </summary>
        public IUtilRepository Util
        {
            get
            {
                if (repUtil == null)
                    repUtil = new UtilRepository(Context);
                return repUtil;
            }
        }

        /// <summary>
        /// Wizard, WizardPergunta and WizardOpcao are three separate lazy repositories. Each checks
        /// only its own field.
        /// </summary>
        public IWizardRepository Wizard
        {
            get
            {
                if (repWizard == null)
                    repWizard = new WizardRepository(Context);
                return repWizard;
            }
        }

        public IWizardPerguntaRepository WizardPergunta
        {
            get
            {
                if (repWizardPergunta == null)
                    repWizardPergunta = new WizardPerguntaRepository(Context);
                return repWizardPergunta;
            }
        }

        /// <summary>
        /// To add a repository, declare a private field, add a property following this pattern, and
        /// add the member to IConsumerUnitOfWork. Without the interface member, callers holding
        /// only the interface cannot reach the new property.
        /// </summary>
        public IWizardOpcaoRepository WizardOpcao
        {
            get
            {
                if (repWizardOpcao == null)
                    repWizardOpcao = new WizardOpcaoRepository(Context);
                return repWizardOpcao;
            }
        }
        #endregion
    }
}
