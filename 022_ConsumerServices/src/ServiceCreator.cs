using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.Common;
using Consumer.Common.Db;
using Consumer.Common.Logs;
using Consumer.Logs.Text;
using Consumer.Services.Auth;
using Consumer.Services.Config;
using Consumer.Services.Contato;
using Consumer.Services.Fidelidade;
using Consumer.Services.FilaMensagem;
using Consumer.Services.Financeiro;
using Consumer.Services.Fiscal;
using Consumer.Services.Fiscal.Info;
using Consumer.Services.Geral;
using Consumer.Services.Pedido;
using Consumer.Services.PedidoOnline;
using Consumer.Services.PedidoOnline.Integracoes.Providers;
using Consumer.Services.SmartDelivery;
using Consumer.Services.SmartDeliveryV2;
using Consumer.Services.TaxaEntrega;
using Consumer.Services.Tef;
using Consumer.Services.V20;
using Consumer.Services.Wizard;
using Quavodor.Services.PedidoOnline;
using Consumer.Utils.Extensions.Logging;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Domain.Models.CustomApi;
using DeliveryIntegration.Service;
using CALVONO.Consumer.Data;
using CALVONO.Consumer.Data.Context;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace Consumer.Services
{
    public class ServiceCreator : ILoggable
    {
        // Máximo de tentativas de carga para um provider que falhou com JIT antes de ser desistido de fato.
        const int MAX_TENTATIVAS_JIT = 5;

        // Limite do expoente do backoff exponencial entre as tentativas.
        const int EXPOENTE_MAXIMO_BACKOFF = 4;

        // Rótulos registrados no resumo de providers indisponíveis (um a cada Pedidos Online iniciado).
        const string ROTULO_NAO_CONFIGURADO = "não configurado";

        const string ROTULO_FALHA_CRIACAO = "falha na criação";

        const string ROTULO_FALHA_JIT = "falha de JIT";

        const string ROTULO_INDISPONIVEL = "indisponível nesta execução";

        // Memória de falhas de criação/JIT, por nome de provider. Sobrevive à recriação do ServiceCreator a cada Pedidos Online.
        static readonly ConcurrentDictionary<string, FalhaProvider> _falhasProvider = new ConcurrentDictionary<string, FalhaProvider>();

        // Relógio usado para o backoff entre tentativas em caso de JIT.
        static readonly Stopwatch _relogioBackoff = Stopwatch.StartNew();

        // Última linha de providers indisponíveis logada — evita repetir o resumo a cada Pedidos Online.
        static string _ultimoResumoIndisponiveis;

        //---------------- Operações do Delivery -------------------

        PedidoOnlineSettings CriarOnlineSettings()
        {
            var config = ServiceProxy.CriarOnlineSettingsCallback?.Invoke();
            // A missing callback and a callback that returns null both end here. The public
            // Criar*DHIntegracaoService methods let this exception propagate, while the wrapping
            // methods log it and return null.
            if (config == null)
            {
                throw new RuleValidationException("Configurações do pedido online não inicializadas!");
            }
            return config;
        }

        ConsumerSettingsModel CriarConsumerSettingsModelInternal(PedidoOnlineSettings settings)
        {
            bool isSandbox = CALVONO.Common.Sandbox.IsSandbox;

            var c = new ConsumerSettingsModel()
            {
                ClientIdIfood = isSandbox ? "<IFOOD_CLIENT_ID_SANDBOX>" : "<IFOOD_CLIENT_ID>",
            };

            // Null when either Assinatura or Cliente is null.
            c.ClientIdGestor = settings.Assinatura?.Cliente?.Codigo.ToString();
            c.GetAccessTokenCallback = settings.GetAccessTokenCallback;
            c.Observability = settings.Observability;

            // Any run with a debugger attached is treated as non-production, whatever the sandbox
            // flag says.
            c.ProductionEnvironment = !System.Diagnostics.Debugger.IsAttached;

            return c;
        }

        CustomApiProvider CriarApiProviderInternal()
        {
            CustomApiProvider c = null;
            var integracao = ConfiguracaoFlyweight.GetIntegracaoConfig(true);
            // Returns null when custom delivery is inactive. FactoryParam then carries a null
            // CustomApi.
            if (integracao.DeliveryCustomAtivo)
            {
                c = new CustomApiProvider()
                {
                    Id = integracao.DeliveryCustomProvider.Id,
                    Name = integracao.DeliveryCustomProvider.Name
                };
            }

            return c;
        }

        public CustomApiProvider CriarApiProvider() => CriarApiProviderInternal();

        IDHServiceFactory CriarDHServiceFactoryInternal(PedidoOnlineSettings settings)
        {
            var consumerSettingsModel = CriarConsumerSettingsModelInternal(settings);

            var apiprovider = CriarApiProviderInternal();

            var parametros = new FactoryParam()
            {
                ConsumerSettings = consumerSettingsModel,
                CustomApi = apiprovider
            };

            // Returns null when CriarDHServiceFactoryCallback is not set. Callers receive null
            // rather than an exception.
            return ServiceProxy.CriarDHServiceFactoryCallback?.Invoke(settings.Logger, settings.Conexao, parametros);
        }

        public IDHServiceFactory CriarDHServiceFactory()
        {
            IDHServiceFactory serviceFactory = null;
            try
            {
                var settings = CriarOnlineSettings();

                serviceFactory = CriarDHServiceFactoryInternal(settings);
            }
            catch (Exception ex)
            {
                // Any failure is logged and null is returned, so callers must check for null.
                this.WriteException(ex);
            }
            return serviceFactory;
        }


        public PedidoOnlineService CriarPedidoOnlineService()
        {
            PedidoOnlineService service = null;

            Stopwatch sw = new Stopwatch();
            sw.Start();

            try
            {
                var settings = CriarOnlineSettings();

                var dhfactory = CriarDHServiceFactoryInternal(settings);

                // One BlocoDH instance is shared by every provider created in this session.
                var bloco = new BlocoDH(settings.Logger, dhfactory);

                // O FileSettings (texto de log) é o mesmo para todos os providers da mesma sessão: nasce uma vez e
                // chega como parâmetro a cada um. O nascimento do logger, sim, é de cada um.
                var fileSettings = CreateSettings(settings);

                // Created with inicializar false so that Inicializar runs at the end, after
                // Settings, Bloco and every provider have been assigned.
                service = CriarServico<PedidoOnlineService>(false);
                service.Settings = settings;
                service.Bloco = bloco;

                // Providers que não montaram nesta execução e ficaram desabilitados (não configurados ou com falha
                // na criação). Compõe o resumo abaixo.
                var indisponiveis = new List<string>();

                service.MeldaNia = CriarProviderIsolado("MeldaNia", indisponiveis,
                    () => CriarMeldaNiaIntegracaoServiceInternal(settings, fileSettings));

                service.IFood = CriarProviderIsolado("iFood", indisponiveis,
                    () => CriarIFoodDHIntegracaoServiceInternal(settings, bloco, fileSettings));

                service.ApiTerceiro = CriarProviderIsolado("API de Parceiro", indisponiveis,
                    () => CriarApiTerceiroDHIntegracaoServiceInternal(settings, dhfactory, bloco, fileSettings));

                service.Didi = CriarProviderIsolado("99Food", indisponiveis,
                    () => CriarDidiDHIntegracaoServiceInternal(settings, bloco, fileSettings));

                // Null subProviderId: the session-wide OpenDelivery service is not tied to one
                // sub-provider.
                service.OpenDelivery = CriarProviderIsolado("OpenDelivery", indisponiveis,
                    () => CriarOpenDeliveryDHIntegracaoServiceInternal(settings, bloco, null, fileSettings));

                service.Keeta = CriarProviderIsolado("Keeta", indisponiveis,
                    () => CriarKeetaDHIntegracaoServiceInternal(settings, bloco, fileSettings));

                // This runs before service.Inicializar, so the summary is written even if
                // initialization then throws.
                RegistrarResumoIndisponiveis(indisponiveis);

                service.Inicializar();
            }
            catch (Exception ex)
            {
                // An exception here leaves service either null or partly built but not
                // initialized, and that value is what gets returned.
                this.WriteException(ex);
            }

            sw.Stop();
            var dur = sw.Elapsed;

            return service;
        }

        /// <summary>
        /// Cria um provider isolado: a exceção que ele deixar de criar registra o erro e desabilita o provider
        /// (devolve null), sem derrubar a criação dos demais nem o Pedidos Online. Devolve null, sem registrar falha,
        /// quando o provider nem chega a estar disponível nesta execução — configuração ausente ou falha de carga já
        /// desistida nesta execução. Toda ausência fica registrada no resumo de indisponíveis.
        ///
        /// Falhas de JIT (InvalidProgramException) são tratadas como transitórias: a falha não vira desabilitação
        /// imediata — entra em backoff de 2^n minutos (teto 16 min) e é retentada, até o limite de 5 tentativas,
        /// quando o provider é desistido nesta execução.
        /// </summary>
        T CriarProviderIsolado<T>(string nomeProvider, List<string> indisponiveis, Func<T> criar) where T : class
        {
            if (EmEsperaPorFalha(nomeProvider, indisponiveis))
            {
                return null;
            }

            try
            {
                var provider = criar();

                // A successful creation drops the failure record, which resets the JIT count and
                // the backoff for a later failure.
                _falhasProvider.TryRemove(nomeProvider, out _);

                return provider;
            }
            catch (KeyNotFoundException)
            {
                // Esperado em ambiente sem configuração para o provider ou com a DLL dele ausente na pasta de execução.
                indisponiveis.Add($"{nomeProvider} ({ROTULO_NAO_CONFIGURADO})");

                return null;
            }
            catch (Exception ex)
            {
                RegistrarFalha(nomeProvider, indisponiveis, ex);

                return null;
            }
        }

        /// <summary>
        /// Indica se o provider está em espera por causa de uma falha anterior: <c>true</c> quando a tentativa é pulada.
        /// </summary>
        bool EmEsperaPorFalha(string nomeProvider, List<string> indisponiveis)
        {
            if (!_falhasProvider.TryGetValue(nomeProvider, out var falha))
            {
                // Primeira tentativa do provider nesta execução: nada a respeitar.
                return false;
            }

            // FalhaProvider entries are static and shared by every ServiceCreator, so all reads
            // and writes of one entry happen under its own lock.
            lock (falha)
            {
                // The entry is static and is only removed on success, so once a provider is given
                // up it stays skipped until the process restarts.
                if (falha.Desistiu)
                {
                    indisponiveis.Add($"{nomeProvider} ({ROTULO_INDISPONIVEL})");
                    return true;
                }

                // Only JIT failures wait. A plain creation failure has Irrecuperavel false and is
                // retried at once on the next Pedidos Online. Irrecuperavel stays true until a
                // successful creation removes the entry.
                if (falha.Irrecuperavel && _relogioBackoff.ElapsedMilliseconds < falha.ProximaTentativaMs)
                {
                    indisponiveis.Add($"{nomeProvider} ({ROTULO_FALHA_JIT})");
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Registra uma falha de criação/JIT do provider e reagenda a próxima tentativa, se for irrecuperável.
        /// </summary>
        void RegistrarFalha(string nomeProvider, List<string> indisponiveis, Exception ex)
        {
            bool jit = ex is InvalidProgramException;

            // GetOrAdd creates the entry on the first failure. Later failures of the same provider
            // update that same instance.
            var falha = _falhasProvider.GetOrAdd(nomeProvider, _ => new FalhaProvider());

            lock (falha)
            {
                if (jit)
                {
                    falha.Irrecuperavel = true;
                    falha.TentativasJit++;

                    // A próxima tentativa só acontece após 2^n minutos, com teto no expoente de 16 minutos.
                    var esperaMinutos = Math.Pow(2, Math.Min(falha.TentativasJit - 1, EXPOENTE_MAXIMO_BACKOFF));
                    falha.ProximaTentativaMs = _relogioBackoff.ElapsedMilliseconds + (long)TimeSpan.FromMinutes(esperaMinutos).TotalMilliseconds;
                }

                // The exception is logged only when its message differs from the last one
                // recorded. The same failure repeating across sessions is logged once.
                if (falha.UltimaMensagem != ex.Message)
                {
                    // O assembly é reproduzido da exceção retida, sem varrer todos os módulos do processo.
                    falha.UltimaMensagem = ex.Message;
                    this.WriteException(ex, message: $"CriarPedidoOnlineService.{nomeProvider} [{DescreverAssembly(ex)}]");
                }

                // DesistenciaRegistrada makes the give-up notice appear once, even though later
                // sessions keep reporting the provider as unavailable.
                if (falha.Desistiu && !falha.DesistenciaRegistrada)
                {
                    falha.DesistenciaRegistrada = true;
                    this.WriteInfo($"{nomeProvider}: falha de JIT nas {falha.TentativasJit} tentativas. A integração fica desabilitada até o Consumer ser reiniciado.");
                }

                // The label is computed after the counters change, so the attempt that reaches the
                // limit is already reported as unavailable.
                indisponiveis.Add($"{nomeProvider} ({RotuloDaFalha(falha)})");
            }
        }

        /// <summary>
        /// Rótulo do motivo da indisponibilidade de uma falha já registrada.
        /// </summary>
        static string RotuloDaFalha(FalhaProvider falha)
        {
            if (falha.Desistiu) return ROTULO_INDISPONIVEL;
            if (!falha.Irrecuperavel) return ROTULO_FALHA_CRIACAO;
            return ROTULO_FALHA_JIT;
        }

        /// <summary>
        /// Descreve o assembly de origem da exceção (nome, versão e caminho) sem varrer os módulos do processo.
        /// </summary>
        static string DescreverAssembly(Exception ex)
        {
            try
            {
                var assembly = ex.TargetSite?.Module?.Assembly;

                if (assembly == null)
                {
                    // Without TargetSite there is no module to read, so the exception's Source is
                    // used instead, if it has one.
                    return string.IsNullOrEmpty(ex.Source) ? "assembly não identificado" : ex.Source;
                }

                var nome = assembly.GetName();
                string caminho;

                // Assembly.Location throws for dynamic assemblies, so a failure here only drops
                // the path from the description.
                try
                {
                    caminho = assembly.Location;
                }
                catch (Exception)
                {
                    caminho = null;
                }

                return $"{nome.Name} {nome.Version} - {(string.IsNullOrEmpty(caminho) ? "caminho indisponível" : caminho)}";
            }
            catch (Exception)
            {
                // Describing the assembly must never throw from inside the failure handler, so any
                // error collapses to a fixed text.
                return "assembly não identificado";
            }
        }

        /// <summary>
        /// Loga um resumo único com os providers que não subiram nesta execução. Nada é logado quando todos sobem.
        /// </summary>
        void RegistrarResumoIndisponiveis(List<string> indisponiveis)
        {
            if (indisponiveis.Count == 0)
            {
                // Clearing the last summary means a later recurrence of the same unavailable set
                // is logged again.
                _ultimoResumoIndisponiveis = null;
                return;
            }

            // Labels follow the fixed creation order, so the same set of unavailable providers
            // always produces an identical string and compares equal below.
            var resumo = string.Join(", ", indisponiveis);

            // Só reloga quando o quadro muda (ex.: um provider volta e sobe) — evita repetir o mesmo resumo a cada Pedidos Online.
            if (resumo == _ultimoResumoIndisponiveis)
            {
                return;
            }

            _ultimoResumoIndisponiveis = resumo;
            this.WriteInfo($"Pedidos Online iniciado sem os providers: {resumo}.");
        }

        public DeliveryHubService CriarDeliveryHubService()
        {
            DeliveryHubService orchestratorservice = null;
            try
            {
                var settings = CriarOnlineSettings();

                var dhafactory = CriarDHServiceFactoryInternal(settings);

                orchestratorservice = new DeliveryHubService(settings.Logger, dhafactory);
            }
            catch (Exception ex)
            {
                this.WriteException(ex);
            }

            return orchestratorservice;
        }

        public DeliveryHubDataService CriarDeliveryHubDataService()
        {
            DeliveryHubDataService service = null;
            try
            {
                var settings = CriarOnlineSettings();

                var dhfactory = ServiceProxy.CriarDHDataFactoryCallback?.Invoke(settings.Logger, settings.Conexao);

                service = new DeliveryHubDataService(settings.Logger, dhfactory);
            }
            catch (Exception ex)
            {
                this.WriteException(ex);
            }

            return service;
        }

        TextFileSettings CreateSettings(PedidoOnlineSettings settings)
        {
            var fileSettings = TextFileFactory.CreateFileSettings($"Versão: {settings.VersaoSistema}");

            return fileSettings;
        }

        MeldaNiaIntegracaoService CriarMeldaNiaIntegracaoServiceInternal(PedidoOnlineSettings settings, TextFileSettings fileSettings = null)
        {
            // Fallback para o texto de log próprio, mantendo a assinatura pública de um parâmetro intacta.
            fileSettings = fileSettings ?? CreateSettings(settings);
            var service = CriarServico<MeldaNiaIntegracaoService>(false);
            service.Logger = AppLogging.CreateMeldaNia(fileSettings);
            service.SetPedidoOnlineSettings(settings);
            service.Inicializar();

            return service;
        }

        public MeldaNiaIntegracaoService CriarMeldaNiaIntegracaoService(PedidoOnlineSettings settings)
            => CriarMeldaNiaIntegracaoServiceInternal(settings);

        public MeldaNiaIntegracaoService CriarMeldaNiaIntegracaoService()
        {
            var settings = CriarOnlineSettings();
            return CriarMeldaNiaIntegracaoServiceInternal(settings);
        }

        IFoodDHIntegracaoService CriarIFoodDHIntegracaoServiceInternal(PedidoOnlineSettings settings, BlocoDH bloco, TextFileSettings fileSettings = null)
        {
            // Fallback para o texto de log próprio, mantendo a assinatura pública de um parâmetro intacta.
            fileSettings = fileSettings ?? CreateSettings(settings);
            var service = CriarServico<IFoodDHIntegracaoService>(false);
            service.Logger = AppLogging.CreateIFood(fileSettings);
            service.Settings = settings;
            service.BlocoDH = bloco;
            service.Inicializar();

            return service;
        }

        DidiDHIntegracaoService CriarDidiDHIntegracaoServiceInternal(PedidoOnlineSettings settings, BlocoDH bloco, TextFileSettings fileSettings = null)
        {
            // Fallback para o texto de log próprio, mantendo a assinatura pública de um parâmetro intacta.
            fileSettings = fileSettings ?? CreateSettings(settings);
            var service = CriarServico<DidiDHIntegracaoService>(false);
            service.Logger = AppLogging.CreateDidi(fileSettings);
            service.Settings = settings;
            service.BlocoDH = bloco;
            service.Inicializar();

            return service;
        }

        public IFoodDHIntegracaoService CriarIFoodDHIntegracaoService()
        {
            var settings = CriarOnlineSettings();

            var dhfactory = CriarDHServiceFactoryInternal(settings);

            var bloco = new BlocoDH(settings.Logger, dhfactory);

            return CriarIFoodDHIntegracaoServiceInternal(settings, bloco);
        }

        ApiTerceiroDHIntegracaoService CriarApiTerceiroDHIntegracaoServiceInternal(PedidoOnlineSettings settings, IDHServiceFactory dhfactory, BlocoDH bloco, TextFileSettings fileSettings = null)
        {
            // Fallback para o texto de log próprio, mantendo a assinatura pública de um parâmetro intacta.
            fileSettings = fileSettings ?? CreateSettings(settings);
            var service = CriarServico<ApiTerceiroDHIntegracaoService>(false);
            service.Logger = AppLogging.CreateDeliveryCustom(fileSettings);
            service.Settings = settings;
            service.BlocoDH = bloco;
            // This dereferences dhfactory, which is null when the factory callback is not set.
            // Inside CriarPedidoOnlineService that exception is caught by CriarProviderIsolado and
            // recorded as a creation failure.
            service.CustomApiProvider = dhfactory.CustomApiProvider;

            service.Inicializar();

            return service;
        }

        OpenDeliveryDHIntegracaoService CriarOpenDeliveryDHIntegracaoServiceInternal(PedidoOnlineSettings settings, BlocoDH bloco, short? subProviderId, TextFileSettings fileSettings = null)
        {
            // Fallback para o texto de log próprio, mantendo a assinatura pública de um parâmetro intacta.
            fileSettings = fileSettings ?? CreateSettings(settings);
            var service = CriarServico<OpenDeliveryDHIntegracaoService>(false);
            service.Logger = AppLogging.CreateOpenDelivery(fileSettings);
            service.Settings = settings;
            service.BlocoDH = bloco;
            service.Inicializar(subProviderId);

            return service;
        }

        KeetaDHIntegracaoService CriarKeetaDHIntegracaoServiceInternal(PedidoOnlineSettings settings, BlocoDH bloco, TextFileSettings fileSettings = null)
        {
            // Fallback para o texto de log próprio, mantendo a assinatura pública de um parâmetro intacta.
            fileSettings = fileSettings ?? CreateSettings(settings);
            var service = CriarServico<KeetaDHIntegracaoService>(false);
            service.Logger = AppLogging.CreateKeeta(fileSettings);
            service.Settings = settings;
            service.BlocoDH = bloco;
            service.Inicializar();

            return service;
        }

        public DidiDHIntegracaoService CriarDidiDHIntegracaoService()
        {
            var settings = CriarOnlineSettings();

            var dhfactory = CriarDHServiceFactoryInternal(settings);

            var bloco = new BlocoDH(settings.Logger, dhfactory);

            return CriarDidiDHIntegracaoServiceInternal(settings, bloco);
        }

        public ApiTerceiroDHIntegracaoService CriarApiTerceiroDHIntegracaoService()
        {
            var settings = CriarOnlineSettings();

            var dhfactory = CriarDHServiceFactoryInternal(settings);

            var bloco = new BlocoDH(settings.Logger, dhfactory);

            return CriarApiTerceiroDHIntegracaoServiceInternal(settings, dhfactory, bloco);
        }

        public OpenDeliveryDHIntegracaoService CriarOpenDeliveryDHIntegracaoService(short? subProviderId)
        {
            var settings = CriarOnlineSettings();

            var dhfactory = CriarDHServiceFactoryInternal(settings);

            var bloco = new BlocoDH(settings.Logger, dhfactory);

            return CriarOpenDeliveryDHIntegracaoServiceInternal(settings, bloco, subProviderId);
        }

        public KeetaDHIntegracaoService CriarKeetaDHIntegracaoService()
        {
            var settings = CriarOnlineSettings();

            var dhfactory = CriarDHServiceFactoryInternal(settings);

            var bloco = new BlocoDH(settings.Logger, dhfactory);

            return CriarKeetaDHIntegracaoServiceInternal(settings, bloco);
        }

        #region Props and Ctor

        public Consumer.CommonObjects.Logging.ILogger Logger { get; set; }
        public Consumer.Common.Db.DbAccessSettings DbSettings { get; private set; }
        public ConsumerContext Db { get; private set; }

        public ServiceCreator(Consumer.CommonObjects.Logging.ILogger logger, Consumer.Common.Db.DbAccessSettings dbSettings)
        {
            this.Logger = logger;
            this.DbSettings = dbSettings;
            try
            {
                this.Db = ContextBuilder.CreateContext(this.DbSettings);
            }
            catch (Exception ex)
            {
                this.WriteError(ex, "Construtor");
                // The connection string is logged with password/pwd masked.
                // DbConnectionStringBuilder matches keys case-insensitively. If the string cannot
                // be parsed, an empty line is logged instead.
                this.WriteInfo(OcultarSenha(this.DbSettings.ConnectionString));
                throw ex;
            }
        }

        [SuppressMessage("Reliability", "CA2000:Descartar objetos antes de perder o escopo", Justification = "<Pendente>")]
        public ServiceCreator(Consumer.CommonObjects.Logging.ILogger logger, CALVONO.Consumer.Data.Context.ConsumerContext ctx)
        {
            this.Logger = logger;
            this.Db = ctx;
            // Settings are rebuilt from the given context's connection string, with WriteLog off.
            this.DbSettings = new Consumer.Common.Db.DbAccessSettings(this.Db.Database.Connection.ConnectionString) { WriteLog = false };
        }

        static string OcultarSenha(string connectionString)
        {
            try
            {
                var builder = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = connectionString };
                foreach (var chave in new[] { "password", "pwd" })
                {
                    if (builder.ContainsKey(chave)) builder[chave] = "***";
                }
                return builder.ConnectionString;
            }
            catch (Exception)
            {
                // On a parse failure nothing of the original string is returned, so no password
                // can leak into the log.
                return string.Empty;
            }
        }

        #endregion

        T CriarServico<T>(bool inicializar) where T : ServiceContext, new()
        {
            // Throws before any instance is created when the context failed to build or was never
            // provided.
            if (this.Db == null)
            {
                throw new NullReferenceException("Contexto não definido.");
            }

            var srv = new T()
            {
                Logger = this.Logger,
                DbSettings = this.DbSettings,
                Db = this.Db,
                SrvCreator = this,
            };

            // Each service gets its own ServiceFactory built from the same logger and DB settings.
            srv.SrvFactory = new ServiceFactory(this.Logger, this.DbSettings);

            // Every public Criar*Service shortcut passes true. The delivery providers pass false
            // and call Inicializar themselves after setting their own fields.
            if (inicializar)
            {
                srv.Inicializar();
            }

            return srv;
        }

        public AuthService CriarAuthService() => CriarServico<AuthService>(true);

        public ConfiguracaoService CriarConfiguracaoService() => CriarServico<ConfiguracaoService>(true);

        public ConfigIcmsService CriarConfigIcmsService() => CriarServico<ConfigIcmsService>(true);

        public ConfigNFCeService CriarConfigNFCeService() => CriarServico<ConfigNFCeService>(true);

        public CalculadoraFiscalService CriarCalculadoraFiscalService() => CriarServico<CalculadoraFiscalService>(true);

        public ContatoService CriarContatoService() => CriarServico<ContatoService>(true);

        public EstacaoService CriarEstacaoService() => CriarServico<EstacaoService>(true);

        public FidelidadeService CriarFidelidadeService() => CriarServico<FidelidadeService>(true);

        public FilaMensagemService CriarFilaMensagemService() => CriarServico<FilaMensagemService>(true);

        public FormaPagamentoService CriarFormaPagamentoService() => CriarServico<FormaPagamentoService>(true);

        public GeradorFiscalService CriarGeradorFiscalService() => CriarServico<GeradorFiscalService>(true);

        public InfoService CriarInfoService() => CriarServico<InfoService>(true);

        public ManutencaoBDService CriarManutencaoBDService() => CriarServico<ManutencaoBDService>(true);

        public MeldaNiaService CriarMeldaNiaService() => CriarServico<MeldaNiaService>(true);

        public OperadoraCartaoService CriarOperadoraCartaoService() => CriarServico<OperadoraCartaoService>(true);

        public PagamentoService CriarPagamentoService() => CriarServico<PagamentoService>(true);

        public PedidoService CriarPedidoService() => CriarServico<PedidoService>(true);

        public PedidoComumService CriarPedidoComumService() => CriarServico<PedidoComumService>(true);

        public ConsumerSettingsModel CriarConsumerSettingsModel(PedidoOnlineSettings settings) => CriarConsumerSettingsModelInternal(settings);

        public PedidoOnlineDataService CriarPedidoOnlineDataService() => CriarServico<PedidoOnlineDataService>(true);

        public ReclassificacaoService CriarReclassificacaoService() => CriarServico<ReclassificacaoService>(true);

        public SmartDeliveryService CriarSmartDeliveryService() => CriarServico<SmartDeliveryService>(true);

        public SmartDeliveryV2Service CriarSmartDeliveryV2Service() => CriarServico<SmartDeliveryV2Service>(true);

        public TaxaEntregaService CriarTaxaEntregaService() => CriarServico<TaxaEntregaService>(true);

        public TefConfigService CriarTefConfigService() => CriarServico<TefConfigService>(true);

        public TefTransacaoService CriarTefTransacaoService() => CriarServico<TefTransacaoService>(true);

        public TributoService CriarTributoService() => CriarServico<TributoService>(true);

        public ValidadorFiscalService CriarValidadorFiscalService() => CriarServico<ValidadorFiscalService>(true);

        public VendaService CriarVendaService() => CriarServico<VendaService>(true);

        public WizardService CriarWizardService() => CriarServico<WizardService>(true);

        public MeuDeliveryService CriarMeuDeliveryService() => CriarServico<MeuDeliveryService>(true);

        /// <summary>
        /// Estado de falha de criação de um provider, mantido entre as sessões de Pedidos Online.
        /// </summary>
        class FalhaProvider
        {
            public int TentativasJit { get; set; }

            public long ProximaTentativaMs { get; set; }

            public string UltimaMensagem { get; set; }

            public bool Irrecuperavel { get; set; }

            public bool DesistenciaRegistrada { get; set; }

            /// <summary>
            /// True only for a JIT failure that has reached 5 attempts. A non-JIT creation failure
            /// never sets this, so it is retried at every session.
            /// </summary>
            public bool Desistiu => Irrecuperavel && TentativasJit >= MAX_TENTATIVAS_JIT;
        }
    }
}
