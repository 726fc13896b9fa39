/*
 * In-memory test doubles for the delivery integration services. Tests build them, pass them into
 * the services under test, then read their public lists and counters (logged entries, saves,
 * calls, updated rows, confirmed events, saved merchants) to check what the service did.
 * TestRepositories holds one instance of each repository, so rows a service inserts are the rows
 * the test inspects. The scripted Keeta API answers from queues, so each expected call needs an
 * answer enqueued beforehand. DroppedGets wraps a real web request service and fails only GET
 * requests, which lets a test break one step of a multi-request flow.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using DeliveryIntegration.Domain.Entities;
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Interfaces.Repositories;
using DeliveryIntegration.Domain.Interfaces.Services;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Domain.Models.Keeta;
using DeliveryIntegration.Domain.Models.OpenDelivery;
using DeliveryIntegration.Domain.Models.Responses;
using DeliveryIntegration.Service.Consumer.Interfaces;
using DeliveryIntegration.Service.Consumer.Models.Keeta.Auth;
using DeliveryIntegration.Service.Keeta;
using DeliveryIntegration.Service.OrderIntegrationHub;
using DeliveryIntegration.Service.OrderIntegrationHub.Models.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Consumer.Delivery.Tests
{
    /// <summary>
    /// Keeps only the status and message of each entry; source, exception and user are dropped.
    /// </summary>
    public class TestLogger : ILogger
    {
        public List<(EntryStatus Status, string Message)> Entries { get; } = new List<(EntryStatus, string)>();

        public void WriteLog(EntryStatus status, string source, string message, Exception exception = null, string user = null)
        {
            // The lock serializes writers, because a service may log from several async
            // continuations at once.
            lock (Entries) Entries.Add((status, message));
        }
    }

    public class KeetaTestSettings : IKeetaServiceSettings
    {
        public string AppId { get; set; } = "APP1";
        public string BaseUrl { get; set; }
    }

    /// <summary>Settings kept in memory by (provider, sub-provider).</summary>
    public class MemorySettings : IAppSettingsService
    {
        /// <summary>
        /// The key pairs a provider id with an optional sub-provider, so (10, 2) and (10, null) are
        /// separate entries.
        /// </summary>
        public Dictionary<(short, short?), AppSettingsModel> Store { get; } = new Dictionary<(short, short?), AppSettingsModel>();
        public List<string> Cleared { get; } = new List<string>();
        public int Saves { get; private set; }

        /// <summary>
        /// Looks up the exact pair only, with no fallback from a sub-provider to the bare provider;
        /// a missing pair gives null.
        /// </summary>
        public AppSettingsModel Ler(short providerId, short? subProviderId = null)
            => Store.TryGetValue((providerId, subProviderId), out var m) ? m : null;

        public IExecutionResponse SalvarConfig(short providerId, AppSettingsModel model)
        {
            // Counts every call, including saves of an unchanged model.
            Saves++;
            // Searches by object identity for the entry of this provider that holds the same model
            // instance. With no match, FirstOrDefault yields the default pair, whose key is (0,
            // null).
            var key = Store.FirstOrDefault(kv => kv.Key.Item1 == providerId && ReferenceEquals(kv.Value, model)).Key;
            // A model read from (10, 2) and saved with provider 10 goes back under (10, 2). A
            // model not in the store is put under (10, null). For provider 0 the default key
            // already equals (0, null), so both branches agree.
            Store[key.Item1 == providerId ? key : (providerId, null)] = model;
            return new ExecutionResponse();
        }

        public IExecutionResponse Configurar(short providerId, short? subProviderId = null) => new ExecutionResponse();
        /// <summary>
        /// Removing a pair that is absent does nothing.
        /// </summary>
        public void Excluir(short providerId, short? subProviderId = null) => Store.Remove((providerId, subProviderId));

        /// <summary>
        /// Writes only to the entry without a sub-provider and throws KeyNotFoundException when
        /// that entry is absent.
        /// </summary>
        public void RegistrarDesconexao(short providerId, DesconexaoModel desconexao) => Store[(providerId, null)].Desconexao = desconexao;

        public void LimparDesconexao(short providerId, string origem)
        {
            // The origin is recorded before the lookup, so it is listed even when the entry is
            // missing and the next line throws.
            Cleared.Add(origem);
            Store[(providerId, null)].Desconexao = null;
        }

        public ListResponse<OpenDeliveryOriginProvider> ListarProvidersLogisticaAtivos(short providerId)
            => new ListResponse<OpenDeliveryOriginProvider>();

        /// <summary>
        /// These throw, so a test that reaches them fails instead of running on an invented answer.
        /// </summary>
        public SingleResponse<ProviderInfo> SelecionarProvider(short providerId) => throw new NotSupportedException();
        public SingleResponse<short?> SalvarProvider(ProviderUpdateParam param) => throw new NotSupportedException();
        public short? ObterPrimeiraIntegracaoDeliveryCustom() => null;
    }

    /// <summary>
    /// Returns the same token whether or not a refresh is forced, and counts the calls.
    /// </summary>
    public class FixedToken : IAuthenticationService
    {
        public string Token { get; set; } = "TOKEN-K";
        public int Calls { get; private set; }

        public Task<SingleResponse<string>> GetAccessTokenAsync(bool forceRefresh = false)
        {
            Calls++;
            return Task.FromResult(new SingleResponse<string>(Token));
        }
    }

    /// <summary>Consumer API answers queued by the test.</summary>
    public class ScriptedKeetaConsumerApi : IKeetaApiConsumerService
    {
        /// <summary>
        /// Dequeue throws InvalidOperationException when a queue is empty, so a test must enqueue
        /// one answer for each call it expects.
        /// </summary>
        public Queue<SingleResponse<KeetaToken>> Refresh { get; } = new Queue<SingleResponse<KeetaToken>>();
        public Queue<SingleResponse<KeetaToken>> Access { get; } = new Queue<SingleResponse<KeetaToken>>();
        /// <summary>
        /// Each call is recorded as kind, consumer token, client id and code or refresh token,
        /// joined by colons. Tests use this to check both the arguments and the order of the calls.
        /// </summary>
        public List<string> Calls { get; } = new List<string>();

        public string GetAuthorizationRedirectUrl() => "http://callback.local/keeta";

        public Task<SingleResponse<KeetaToken>> GetAccessTokenAsync(string tokenConsumer, string clientIdGestor, KeetaAuthorizationTokenSettings settings)
        {
            Calls.Add($"access:{tokenConsumer}:{clientIdGestor}:{settings.AuthorizationCode}");
            return Task.FromResult(Access.Dequeue());
        }

        public Task<SingleResponse<KeetaToken>> GetRefreshTokenAsync(string tokenConsumer, string clientIdGestor, KeetaRefreshTokenSettings settings)
        {
            Calls.Add($"refresh:{tokenConsumer}:{clientIdGestor}:{settings.RefreshToken}");
            return Task.FromResult(Refresh.Dequeue());
        }

        public Task<SingleResponse<string>> GetAppInfoAsync(string tokenConsumer) => Task.FromResult(new SingleResponse<string>("info"));
    }

    /// <summary>Table kept in a list; Select(id) finds by the given key.</summary>
    public class MemoryRepo<T> : IRepositorio<T> where T : class
    {
        /// <summary>
        /// Extracts the integer id that Select matches on.
        /// </summary>
        private readonly Func<T, int> _key;
        public List<T> Rows { get; } = new List<T>();
        public List<T> Updated { get; } = new List<T>();

        public MemoryRepo(Func<T, int> key) => _key = key;

        /// <summary>
        /// A linear scan that returns the first row with the id, or null.
        /// </summary>
        public T Select(int id) => Rows.FirstOrDefault(r => _key(r) == id);
        public T SelectFirstOrDeFault(Expression<Func<T, bool>> filtro) => Rows.FirstOrDefault(filtro.Compile());
        /// <summary>
        /// SingleOrDefault throws InvalidOperationException when more than one row matches, unlike
        /// the method above.
        /// </summary>
        public T Search(Expression<Func<T, bool>> filtro) => Rows.SingleOrDefault(filtro.Compile());
        /// <summary>
        /// ToList takes a snapshot, so rows inserted later do not appear in a result already
        /// returned.
        /// </summary>
        public IEnumerable<T> SearchAll(Expression<Func<T, bool>> filtro) => Rows.Where(filtro.Compile()).ToList();
        /// <summary>
        /// Appends without checking for a duplicate key.
        /// </summary>
        public void Insert(T entidade) => Rows.Add(entidade);
        /// <summary>
        /// Leaves Rows unchanged and only records the entity. Rows are shared references, so any
        /// change to the object already shows in Rows. Tests read Updated to see which rows the
        /// service saved.
        /// </summary>
        public void Update(T entidade) => Updated.Add(entidade);
    }

    public class OrderIntegrationRepo : MemoryRepo<OrderIntegration>, IOrderIntegrationRepositorio
    {
        /// <summary>
        /// Maps a local order id to an OrderIntegration ID. For example, LocalOrders[5] = 3 makes
        /// SelectPorPedido(5) return the row whose ID is 3.
        /// </summary>
        public Dictionary<int, int> LocalOrders { get; } = new Dictionary<int, int>();

        public OrderIntegrationRepo() : base(o => o.ID) { }

        public OrderIntegration SelectPorOriginalId(short providerId, string originalId)
            => Rows.FirstOrDefault(o => o.PROVIDERORIGIN == providerId && o.ORIGINALID == originalId);

        /// <summary>
        /// There are no navigation properties to load here, so this is the plain lookup.
        /// </summary>
        public OrderIntegration SelectWithIncludesPorOriginalId(short providerId, string originalId) => SelectPorOriginalId(providerId, originalId);

        public OrderIntegration SelectPorPedido(int localOrderId)
            => LocalOrders.TryGetValue(localOrderId, out int id) ? Select(id) : null;
    }

    public class OrderShippingRepo : MemoryRepo<OrderShipping>, IOrderShippingRepositorio
    {
        public OrderShippingRepo() : base(o => o.ID) { }
        /// <summary>
        /// Returns the first row for the order and does not filter on DELETEDAT.
        /// </summary>
        public OrderShipping SelectPorPedido(int localOrderId) => Rows.FirstOrDefault(o => o.LOCALORDERID == localOrderId);
    }

    public class PedidosRepo : MemoryRepo<PEDIDOS>, IPedidosRepositorio
    {
        public PedidosRepo() : base(p => p.CODIGO) { }
    }

    public class DeliveryRepo : MemoryRepo<DELIVERY>, IDeliveryRepositorio
    {
        /// <summary>
        /// Rows are keyed by order code, so Select and SelectPorPedido both find a delivery by its
        /// order.
        /// </summary>
        public DeliveryRepo() : base(d => d.CODIGOPEDIDO) { }
        public DELIVERY SelectPorPedido(int codigoPedido) => Select(codigoPedido);
    }

    public class EnderecoRepo : MemoryRepo<ENDERECO>, IEnderecoRepositorio
    {
        public EnderecoRepo() : base(e => e.CODIGO) { }
    }

    public class ConfigRepo : IConfigRepositorio
    {
        /// <summary>
        /// Establishment data that the services put into partner requests; the logistics test
        /// expects its name as the merchant name.
        /// </summary>
        public CONFIG Config { get; set; } = new CONFIG
        {
            NOMEESTABELECIMENTO = "Pizzaria Teste",
            ENDERECO = "Rua A",
            NUMERO = "10",
            BAIRRO = "Centro",
            CIDADE = "Curitiba",
            UF = "PR",
            CEP = "80000000",
            LAT = -25.4,
            LON = -49.2
        };

        /// <summary>
        /// Returns the same instance on each call, so changes to it persist across calls.
        /// </summary>
        public CONFIG Get() => Config;
    }

    /// <summary>Repository factory with the repositories the tested services use; the others are null.</summary>
    public class TestRepositories : IDHRepositoryFactory
    {
        /// <summary>
        /// Every Create method returns the same instance it stored here, so the service and the
        /// test share the rows.
        /// </summary>
        public OrderIntegrationRepo OrderIntegration { get; } = new OrderIntegrationRepo();
        public OrderShippingRepo OrderShipping { get; } = new OrderShippingRepo();
        public PedidosRepo Pedidos { get; } = new PedidosRepo();
        public DeliveryRepo Delivery { get; } = new DeliveryRepo();
        public EnderecoRepo Endereco { get; } = new EnderecoRepo();
        public ConfigRepo Config { get; } = new ConfigRepo();

        public IOrderIntegrationRepositorio CreateOrderIntegrationRepositorio() => OrderIntegration;
        public IOrderShippingRepositorio CreateOrderShippingRepositorio() => OrderShipping;
        public IPedidosRepositorio CreatePedidosRepositorio() => Pedidos;
        public IDeliveryRepositorio CreateDeliveryRepositorio() => Delivery;
        public IEnderecoRepositorio CreateEnderecoRepositorio() => Endereco;
        public IConfigRepositorio CreateConfigRepositorio() => Config;

        /// <summary>
        /// Returns null; a tested path that uses one of these repositories fails with
        /// NullReferenceException.
        /// </summary>
        public IOrderIntegrationEventsRepositorio CreateOrderIntegrationEventsRepositorio() => null;
        public IOrderIntegrationLocalLinkRepositorio CreateOrderIntegrationLocalLinkRepositorio() => null;
        public IDeliveryHubProviderRepositorio CreateDeliveryHubProviderRepositorio() => null;
        public IPedidoItemRepositorio CreatePedidoItemRepositorio() => null;
        public IPagamentoRepositorio CreatePagamentoRepositorio() => null;
        public IClienteIntegracaoRepositorio CreateClienteIntegracaoRepositorio() => null;
        public IContatoRepositorio CreateContatoRepositorio() => null;
        public IFormaPagamentoRepositorio CreateFormaPagamentoRepositorio() => null;
        public IFormaPagamentoPrazoRepositorio CreateFormaPagamentoPrazoRepositorio() => null;
        public IOperadoraCartaoRepositorio CreateOperadoraCartaoRepositorio() => null;
        public IProdutoRepositorio CreateProdutoRepositorio() => null;
        public IProdutoDetalheRepositorio CreateProdutoDetalheRepositorio() => null;
        public IUnidadeComercializacaoRepositorio CreateUnidadeComercializacaoRepositorio() => null;
        public IComboItemRepositorio CreateComboItemRepositorio() => null;
        public IComboItemOpcaoRepositorio CreateComboItemOpcaoRepositorio() => null;
        public IWizardRepositorio CreateWizardRepositorio() => null;
        public IWizardPerguntasRepositorio CreateWizardPerguntasRepositorio() => null;
        public IWizardOpcoesRepositorio CreateWizardOpcoesRepositorio() => null;
    }

    /// <summary>Customer, address and payment lookups that find nothing.</summary>
    public class NoConsumerData : IConsumerDataService
    {
        /// <summary>
        /// Every lookup finds nothing, and counting items changes nothing.
        /// </summary>
        public int? PesquisaCliente(int providerId, string customerId, string customer__documentNumber__globalConfigurations,
            string customerName, string street, string number) => null;
        public int? PesquisaClienteEndereco(int? customerLocalId, string customerAddress__neighborhood__globalConfigurations,
            string street, string number, string complement) => null;
        public int? PesquisaMetodoPagamento(string method, string brand, bool prepaid, OrderOriginProvider provider) => null;
        public void AdicionarQuantidadeDeItens(IList<Item> items) { }
    }

    public class RecordingOrderData : IOrderDataService
    {
        public List<(int Id, StatusOrderIntegration Status)> StatusChanges { get; } = new List<(int, StatusOrderIntegration)>();
        public List<(string EventId, StatusOrderIntegration Status, bool Confirmed)> Tracking { get; } = new List<(string, StatusOrderIntegration, bool)>();
        /// <summary>
        /// What AtualizarStatus reports back; true unless a test sets it otherwise.
        /// </summary>
        public bool Result { get; set; } = true;

        public bool AtualizarStatus(int orderIntegrationId, OrderStatusChangeParam param)
        {
            StatusChanges.Add((orderIntegrationId, param.Status));
            return Result;
        }

        public int? CriarEventoTracking(NewEventsResponse evento, StatusOrderIntegration status, bool confirmado)
        {
            Tracking.Add((evento.id, status, confirmado));
            // Ids grow with the list: the first event gets 501, the second 502.
            return 500 + Tracking.Count;
        }
    }

    public class RecordingOpenDeliveryData : IOpenDeliveryDataService
    {
        public List<OrderDetail> Converted { get; } = new List<OrderDetail>();
        public PedidoModel Pedido { get; set; }

        public PedidoModel ConverterPedidoOpenDeliveryEmPedidoConsumer(OrderOriginProvider provider, OrderDetail orderDetails)
        {
            Converted.Add(orderDetails);
            // A test can set Pedido to control the result. Otherwise the model carries only the
            // order id as ExternalId.
            return Pedido ?? new PedidoModel { ExternalId = orderDetails.Id };
        }

        /// <summary>
        /// Always reports a created order with the fixed id 77.
        /// </summary>
        public int? CriarPedido(OrderDetail pedidoOpenDelivery, PedidoModel pedidoConsumer, CriarPedidoParam param) => 77;
    }

    /// <summary>Order hub API with queued event pages.</summary>
    public class FakeOrderHub : IOrderIntegrationApiService
    {
        /// <summary>
        /// Every GetEventsAsync call returns this same result, or null when it is unset.
        /// </summary>
        public SendResult Events { get; set; }
        public List<ConfirmEventParam> Confirmed { get; } = new List<ConfirmEventParam>();
        public List<MerchantDto> Saved { get; } = new List<MerchantDto>();
        public Exception Failure { get; set; }

        public Task<SendResult> GetEventsAsync(GetEventsParam param) => Task.FromResult(Events);

        public Task<SendResult> ConfirmEventAsync(ConfirmEventParam param)
        {
            Confirmed.Add(param);
            // Every confirmation succeeds.
            return Task.FromResult(new SendResult { Success = true, StatusCode = 200, Content = "{}" });
        }

        public Task<SendResult> SaveMerchantAsync(MerchantDto merchant)
        {
            Saved.Add(merchant);
            // The merchant is recorded before Failure is checked, so a failed call still shows up
            // in Saved.
            return Failure != null ? Task.FromException<SendResult>(Failure) : Task.FromResult(new SendResult { Success = true, StatusCode = 200 });
        }

        /// <summary>
        /// Removal reuses the save path, so removed merchants are also listed in Saved and follow
        /// Failure.
        /// </summary>
        public Task<SendResult> RemoveMerchantAsync(MerchantDto merchant) => SaveMerchantAsync(merchant);
    }

    /// <summary>Sends through the loopback server, but every GET fails as a dropped connection does.</summary>
    public class DroppedGets : IWebRequestService
    {
        private readonly IWebRequestService _inner;

        public DroppedGets(IWebRequestService inner) => _inner = inner;

        /// <summary>
        /// A GET never reaches the inner service or the server; it returns a faulted task. Every
        /// other method is forwarded unchanged.
        /// </summary>
        public Task<SendResult> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken = default)
            => request.Method == HttpMethod.Get
                ? Task.FromException<SendResult>(new HttpRequestException("conexão encerrada"))
                : _inner.SendAsync(request, cancellationToken);
    }
}
