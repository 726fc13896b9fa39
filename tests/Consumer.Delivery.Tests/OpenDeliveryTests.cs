/*
 * Tests of the Open Delivery authentication, logistics, order conversion and merchant services,
 * using a LoopbackServer in place of the partner. The base class creates the server, a settings
 * store with one Logical config under provider 10 and sub-provider 2, a logger, and a
 * WebRequestService over the server's client. Each test queues replies with Server.Reply, runs a
 * service or API call, then checks the recorded requests and the fakes. xUnit creates a new class
 * instance for every test and disposes it afterwards, so the server, settings and fakes never
 * carry over between tests. Assert.ThrowsAsync<Exception> matches only that exact type, not
 * subclasses.
 */
using DeliveryIntegration.Domain.Entities;
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Domain.Models.OpenDelivery;
using DeliveryIntegration.Service;
using DeliveryIntegration.Service.OpenDelivery;
using DeliveryIntegration.Service.OpenDelivery.API;
using DeliveryIntegration.Service.OpenDelivery.Enums;
using DeliveryIntegration.Service.OpenDelivery.Models.Request;
using DeliveryIntegration.Service.OpenDelivery.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using Tests.Shared;

namespace Consumer.Delivery.Tests
{
    /// <summary>
    /// The Open Delivery partner (Logical) played by a loopback server. The partners' base
    /// addresses are fixed in OpenDeliveryHelper, so the HttpClient behind WebRequestService sends
    /// each request, path and query unchanged, to the loopback server.
    /// </summary>
    public abstract class OpenDeliveryTestBase : IDisposable
    {
        /// <summary>
        /// Every partner path the tests assert starts with this prefix.
        /// </summary>
        protected const string Prefix = "/api/open-delivery";
        protected readonly LoopbackServer Server = new LoopbackServer();
        /// <summary>
        /// Shared by every auth service the tests create, so a token stored by one call shows up in
        /// Config.
        /// </summary>
        protected readonly MemorySettings AppSettings = new MemorySettings();
        protected readonly TestLogger Logger = new TestLogger();
        protected readonly WebRequestService Web;

        protected OpenDeliveryTestBase()
        {
            // Requests go through the server's redirecting client, so each one is recorded by the
            // loopback server.
            Web = new WebRequestService(Server.RedirectingClient());
            // Provider 10 with sub-provider 2; the tests call GetConfig(2) and expect 10 and 2 on
            // the stored rows and hub calls.
            AppSettings.Store[(10, 2)] = new AppSettingsModel
            {
                OpenDeliveryConfig = new OpenDeliveryConfig
                {
                    Provider = OpenDeliveryOriginProvider.Logical,
                    ClientId = "cid",
                    ClientSecret = "sec",
                    MerchantId = "M1"
                }
            };
        }

        /// <summary>
        /// Reads the same instance each time. A save of that instance keeps it under (10, 2), so
        /// changes made by the service or the test stay visible here.
        /// </summary>
        protected OpenDeliveryConfig Config => AppSettings.Store[(10, 2)].OpenDeliveryConfig;

        /// <summary>
        /// Each call builds a new service, but they all share AppSettings and Web.
        /// </summary>
        protected OpenDeliveryAuthService Auth() => new OpenDeliveryAuthService(Logger, AppSettings, new OpenDeliveryAuthApi(Web));

        /// <summary>A token that is still valid, so no token request is made.</summary>
        protected void ValidToken()
        {
            Config.AuthToken = "TK";
            // An expiry one hour ahead lets the service use the stored token without asking for a
            // new one.
            Config.TokenExpiresIn = DateTime.UtcNow.AddHours(1);
        }

        public void Dispose() => Server.Dispose();
    }

    public class OpenDeliveryAuthenticationTests : OpenDeliveryTestBase
    {
        [Fact]
        public async Task Token_is_requested_with_client_credentials_and_kept()
        {
            // Only one reply is queued; the second GetTokenAsync has to be answered from the
            // stored token, and Server.Single checks that.
            Server.Reply(200, "{\"access_token\":\"T1\",\"token_type\":\"Bearer\",\"expires_in\":3600}");
            var auth = Auth();

            var token = await auth.GetTokenAsync(auth.GetConfig(2));
            var again = await auth.GetTokenAsync(auth.GetConfig(2));

            Assert.Equal("T1", token);
            Assert.Equal("T1", again);
            var req = Server.Single();
            Assert.Equal("POST", req.Method);
            Assert.Equal(Prefix + "/oauth/token", req.Path);
            Assert.StartsWith("application/x-www-form-urlencoded", req.ContentType);
            // The form fields are checked in this exact order and encoding.
            Assert.Equal("grant_type=client_credentials&client_id=cid&client_secret=sec", req.Body);
            Assert.Equal("T1", Config.AuthToken);
            // expires_in of 3600 seconds puts the expiry about one hour ahead; the 55-minute bound
            // leaves slack for time passing during the test.
            Assert.True(Config.TokenExpiresIn > DateTime.UtcNow.AddMinutes(55));
        }

        [Fact]
        public async Task Refused_token_request_throws_with_the_status()
        {
            Server.Reply(401, "{\"title\":\"invalid_client\",\"status\":401}");
            var auth = Auth();

            var ex = await Assert.ThrowsAsync<Exception>(() => auth.GetTokenAsync(auth.GetConfig(2)));

            Assert.Contains("StatusCode: 401", ex.Message);
            // A refused request stores no token.
            Assert.Null(Config.AuthToken);
        }

        /// <summary>
        /// Each case maps a partner answer to the expected message fragment: a 401 means refused
        /// credentials, a 200 without access_token means an empty answer, a 503 means unavailable,
        /// and a 404 falls into the generic case.
        /// </summary>
        [Theory]
        [InlineData(401, "{\"title\":\"invalid_client\"}", "Credenciais recusadas")]
        [InlineData(200, "{}", "respondeu sem token")]
        [InlineData(503, "", "indisponível")]
        [InlineData(404, "", "não respondeu à autenticação")]
        public async Task Credential_check_explains_each_refusal(int status, string body, string expected)
        {
            Server.Reply(status, body);

            var r = await Auth().ValidarCredenciaisAsync(Config);

            Assert.False(r.Success);
            Assert.Contains(expected, r.Message);
        }

        [Fact]
        public async Task Credential_check_accepts_a_token_and_needs_the_secret()
        {
            Server.Reply(200, "{\"access_token\":\"T1\",\"expires_in\":60}");
            var ok = await Auth().ValidarCredenciaisAsync(Config);

            // With an empty secret the check fails before any request. Assert.Single on Requests
            // shows that only the first check reached the server.
            Config.ClientSecret = "";
            var incompleta = await Auth().ValidarCredenciaisAsync(Config);

            Assert.True(ok.Success, ok.Message);
            Assert.False(incompleta.Success);
            Assert.Contains("incompleta", incompleta.Message);
            Assert.Single(Server.Requests);
        }
    }

    public class OpenDeliveryLogisticsTests : OpenDeliveryTestBase
    {
        private readonly TestRepositories _repos = new TestRepositories();
        private readonly RecordingOrderData _orderData = new RecordingOrderData();
        private readonly FakeOrderHub _hub = new FakeOrderHub();

        public OpenDeliveryLogisticsTests()
        {
            // A valid token means the server sees only the logistics requests.
            ValidToken();
            // Order 5 has a total of 50 and a delivery fee of 7. Its delivery row points to
            // address 9, whose coordinates the quote body must carry.
            _repos.Pedidos.Rows.Add(new PEDIDOS { CODIGO = 5, VALORTOTAL = 50m, VALORENTREGA = 7m });
            _repos.Delivery.Rows.Add(new DELIVERY
            {
                CODIGOPEDIDO = 5, NOME = "Maria", ENDERECO = "Rua B", NUMERO = "20", BAIRRO = "Batel",
                CIDADE = "Curitiba", UF = "PR", CEP = "80420000", CODIGOENDERECO = 9, OBSERVACAO = "portão azul"
            });
            _repos.Endereco.Rows.Add(new ENDERECO { CODIGO = 9, LAT = -25.44, LON = -49.29 });
        }

        private OpenDeliveryLogisticsService Service()
            => new OpenDeliveryLogisticsService(Logger, Auth(), new OpenDeliveryLogisticsApi(Web), _hub, _orderData, _repos);

        [Fact]
        public async Task Simulation_posts_the_quote_and_reads_price_and_times()
        {
            // The ETAs give a pickup at 12:20 that is 20 minutes away, a delivery at 12:45 and a
            // maximum at 13:00.
            Server.Reply(200, "{\"deliveryPrice\":{\"price\":{\"currency\":\"BRL\",\"value\":9.5}},\"ETAs\":{\"pickupEtaInMinutes\":20," +
                              "\"pickupEtaDatetime\":\"2024-05-01T12:20:00\",\"deliveryEtaDatetime\":\"2024-05-01T12:45:00\",\"maxDeliveryTime\":\"2024-05-01T13:00:00\"}}");

            var r = await Service().ObterLiberacaoDeliveryAsync(OpenDeliveryOriginProvider.Logical, 5);

            Assert.Equal(9.5, r.cotacao.valorLiquido);
            // 2700 and 3600 seconds are 45 and 60 minutes, the gaps from 12:00 (12:20 less 20
            // minutes) to 12:45 and to 13:00.
            Assert.Equal(2700, r.tempoDelivery.min);
            Assert.Equal(3600, r.tempoDelivery.max);
            var req = Server.Single();
            Assert.Equal(Prefix + "/v1/logistics/availability", req.Path);
            Assert.Equal("Bearer TK", req.Header("Authorization"));
            Assert.Contains("\"onlinePayment\":true", req.Body);
            Assert.Contains("\"merchant\":{\"id\":\"M1\",\"name\":\"Pizzaria Teste\"}", req.Body);
            Assert.Contains("\"type\":[\"MOTORBIKE_BAG\",\"MOTORBIKE_BOX\"]", req.Body);
            Assert.Contains("\"latitude\":-25.44", req.Body);
            Assert.Contains("\"limitTimes\":{\"pickupLimit\":60,\"deliveryLimit\":120,", req.Body); // minutes, as the ETAs
            // The delivery row has no reference field set, and the body must not send one.
            Assert.DoesNotContain("\"reference\"", req.Body);
        }

        [Fact]
        public async Task Simulation_refused_throws_with_status_and_body()
        {
            Server.Reply(400, "{\"title\":\"endereco invalido\",\"status\":400}");

            var ex = await Assert.ThrowsAsync<Exception>(() => Service().ObterLiberacaoDeliveryAsync(OpenDeliveryOriginProvider.Logical, 5));

            Assert.Contains("StatusCode: 400", ex.Message);
            // The exception carries both the status and the partner's error text.
            Assert.Contains("endereco invalido", ex.Message);
        }

        [Fact]
        public async Task Missing_order_is_refused_before_any_call()
        {
            // Order 6 has no rows, so the call must fail before any request is made.
            await Assert.ThrowsAsync<Exception>(() => Service().ObterLiberacaoDeliveryAsync(OpenDeliveryOriginProvider.Logical, 6));
            Assert.Empty(Server.Requests);
        }

        [Fact]
        public async Task Creation_books_the_courier_and_records_the_shipment()
        {
            // Two replies in sequence: the 201 for the creation POST, then the details for the GET
            // that follows.
            Server.Reply(201, "{\"deliveryId\":\"d1\",\"event\":\"PENDING\"}")
                  .Reply(200, "{\"deliveryId\":\"d1\",\"externalTrackingURL\":\"https://track/1\",\"vehicle\":{\"type\":[\"CAR\",\"MOTORBIKE_BAG\"],\"container\":\"NORMAL\"}}");

            var r = await Service().SolicitarEntregadorAsync(OpenDeliveryOriginProvider.Logical, 5, 3,
                new FormaPagamentoEntrega { metodo = "PIX", valor = 57, valorEntrega = 7 });

            Assert.Equal("https://track/1", r.UrlRastreio);
            var create = Server[0];
            Assert.Equal(Prefix + "/v1/logistics/delivery", create.Path);
            // The orderId sent to the partner is the same ExternalOrderId that is returned and
            // then used in the details path.
            Assert.Contains("\"orderId\":\"" + r.ExternalOrderId + "\"", create.Body);
            Assert.Contains("\"method\":\"OFFLINE\"", create.Body);
            // The payment goes as an offline PIX for the full 57.
            Assert.Contains("\"offlineMethod\":[{\"type\":\"PIX\",\"amount\":{\"currency\":\"BRL\",\"value\":57}}]", create.Body);
            Assert.Contains("\"notifyPickup\":false", create.Body);
            Assert.Equal("GET", Server[1].Method);
            Assert.Equal(Prefix + "/v1/logistics/delivery/" + r.ExternalOrderId, Server[1].Path);

            // The shipment row keeps the external id, sub-provider 2, the fee of 7 as its value,
            // and the tracking URL from the details.
            var shipping = Assert.Single(_repos.OrderShipping.Rows);
            Assert.Equal(r.ExternalOrderId, shipping.EXTERNALID);
            Assert.Equal((short)2, shipping.SUBPROVIDERID);
            Assert.Equal(7, shipping.VALUE);
            Assert.Equal("https://track/1", shipping.TRACKINGURL);
        }

        [Fact]
        public async Task Creation_keeps_the_shipment_when_the_details_lookup_fails()
        {
            Server.Reply(201, "{\"deliveryId\":\"d1\",\"event\":\"PENDING\"}");
            // The details GET is dropped before it reaches the server, so only the creation POST
            // is recorded.
            var service = new OpenDeliveryLogisticsService(Logger, Auth(), new OpenDeliveryLogisticsApi(new DroppedGets(Web)), _hub, _orderData, _repos);

            var r = await service.SolicitarEntregadorAsync(OpenDeliveryOriginProvider.Logical, 5, 3,
                new FormaPagamentoEntrega { metodo = "PIX", valor = 57, valorEntrega = 7 });

            // A failed details lookup leaves the tracking URL empty but does not undo the creation
            // or the shipment row.
            Assert.Equal("", r.UrlRastreio);
            Assert.Equal(Prefix + "/v1/logistics/delivery", Server.Single().Path);
            var shipping = Assert.Single(_repos.OrderShipping.Rows);
            Assert.Equal(r.ExternalOrderId, shipping.EXTERNALID);
            Assert.Equal("", shipping.TRACKINGURL);
        }

        [Fact]
        public async Task Cancellation_posts_the_reason_and_drops_the_shipment()
        {
            var id = Guid.NewGuid();
            // The integration row holds the partner's id. LocalOrders links order 5 to integration
            // 3, and the cancel path is built from that id.
            _repos.OrderIntegration.Rows.Add(new OrderIntegration { ID = 3, ORIGINALID = id.ToString() });
            _repos.OrderIntegration.LocalOrders[5] = 3;
            _repos.OrderShipping.Rows.Add(new OrderShipping { ID = 1, LOCALORDERID = 5, EXTERNALID = id.ToString() });
            Server.Reply(200, "{\"additionalCharges\":false}");

            Assert.True(await Service().CancelarEntregadorAsync(OpenDeliveryOriginProvider.Logical, 5));

            var req = Server.Single();
            Assert.Equal(Prefix + "/v1/logistics/cancel/" + id, req.Path);
            Assert.Equal("{\"reason\":\"OTHER\",\"action\":\"CANCEL_DELIVERY\"}", req.Body);
            // The shipment is marked deleted through Update rather than removed from Rows.
            Assert.NotNull(Assert.Single(_repos.OrderShipping.Updated).DELETEDAT);
        }

        [Fact]
        public async Task Cancellation_refused_keeps_the_shipment()
        {
            var id = Guid.NewGuid();
            _repos.OrderIntegration.Rows.Add(new OrderIntegration { ID = 3, ORIGINALID = id.ToString() });
            _repos.OrderIntegration.LocalOrders[5] = 3;
            _repos.OrderShipping.Rows.Add(new OrderShipping { ID = 1, LOCALORDERID = 5, EXTERNALID = id.ToString() });
            Server.Reply(409, "{\"title\":\"pedido ja coletado\",\"status\":409}");

            var ex = await Assert.ThrowsAsync<Exception>(() => Service().CancelarEntregadorAsync(OpenDeliveryOriginProvider.Logical, 5));

            // The message is built from the status code and the title of the error body.
            Assert.Equal("StatusCode: 409. Message: pedido ja coletado", ex.Message);
            // When the partner refuses, the shipment is left untouched.
            Assert.Empty(_repos.OrderShipping.Updated);
        }

        [Fact]
        public async Task Pickup_finish_problem_and_ready_go_to_their_paths()
        {
            // Calls the API directly, with the token passed in, so no auth service is involved.
            var api = new OpenDeliveryLogisticsApi(Web);
            var id = Guid.NewGuid();

            // The first three calls run with no reply queued, and the test expects the first to
            // succeed. The 500 reply is queued only just before the fourth call.
            var pickup = await api.OrderPickupAsync(OpenDeliveryOriginProvider.Logical, "TK", id,
                new OrderPickupRequest { pickupDate = new DateTime(2024, 5, 1, 12, 0, 0), volumePicked = 2, PricingListType = "NORMAL" });
            await api.FinishDeliveryAsync(OpenDeliveryOriginProvider.Logical, "TK", id,
                new FinishDeliveryRequest { finishDate = new DateTime(2024, 5, 1, 13, 0, 0), observation = "ok" });
            await api.HandleProblemAsync(OpenDeliveryOriginProvider.Logical, "TK", id,
                new HandleProblemRequest { Reason = ProblemReasonEnum.ORDER_DELAYED, Action = DeliveryActionEnum.RETURN_TO_STORE, Details = "atraso" });
            Server.Reply(500, "{\"title\":\"falhou\"}");
            var ready = await api.ReadyForPickupAsync(OpenDeliveryOriginProvider.Logical, "TK", id);

            Assert.True(pickup.Success);
            Assert.Equal(Prefix + "/v1/logistics/orderPicked/" + id, Server[0].Path);
            Assert.Contains("\"pickupDate\":\"2024-05-01T12:00:00\"", Server[0].Body);
            Assert.Contains("\"volumePicked\":2", Server[0].Body);
            Assert.Contains("\"PricingListType\":\"NORMAL\"", Server[0].Body);
            // The pickup body must not contain an observation field.
            Assert.DoesNotContain("observation", Server[0].Body);
            Assert.Equal(Prefix + "/v1/logistics/finishDelivery/" + id, Server[1].Path);
            Assert.Equal("{\"finishDate\":\"2024-05-01T13:00:00\",\"observation\":\"ok\"}", Server[1].Body);
            Assert.Equal(Prefix + "/v1/logistics/handleProblem/" + id, Server[2].Path);
            // Enum values are serialized by name, under their PascalCase property names.
            Assert.Equal("{\"Reason\":\"ORDER_DELAYED\",\"Action\":\"RETURN_TO_STORE\",\"Details\":\"atraso\"}", Server[2].Body);
            Assert.Equal(Prefix + "/v1/logistics/readyForPickup/" + id, Server[3].Path);
            // readyForPickup is sent with an empty body.
            Assert.Equal("", Server[3].Body);
            Assert.All(Server.Requests, r => Assert.Equal("Bearer TK", r.Header("Authorization")));
            // A failing API call returns a result carrying the status and the raw body instead of
            // throwing.
            Assert.False(ready.Success);
            Assert.Equal(500, ready.StatusCode);
            Assert.Equal("{\"title\":\"falhou\"}", ready.Content);
        }

        /// <summary>
        /// Builds the JSON page of hub events. fullCode repeats code, the merchant is always M1,
        /// and createdAt is written as UTC with a Z suffix. For example, ("ev1", "ACCEPTED", id,
        /// "2", now) gives
        /// {"id":"ev1","code":"ACCEPTED","fullCode":"ACCEPTED","orderId":id,...,"sourceID":"2",...}.
        /// </summary>
        private static string Events(params (string Id, string Code, string OrderId, string Source, DateTime CreatedAt)[] events)
            => "[" + string.Join(",", events.Select(e =>
                $"{{\"id\":\"{e.Id}\",\"code\":\"{e.Code}\",\"fullCode\":\"{e.Code}\",\"orderId\":\"{e.OrderId}\",\"merchantId\":\"M1\"," +
                $"\"sourceID\":\"{e.Source}\",\"createdAt\":\"{e.CreatedAt:yyyy-MM-ddTHH:mm:ss}Z\"}}")) + "]";

        [Fact]
        public async Task Accepted_event_imports_the_delivery_and_is_confirmed()
        {
            var id = Guid.NewGuid().ToString();
            _repos.OrderShipping.Rows.Add(new OrderShipping { ID = 1, LOCALORDERID = 5, EXTERNALID = id });
            // ev1 points to a known shipment with source 2. ev2 points to an unknown order with
            // source 1. The test expects only ev1 to be handled: one result, one details request
            // and one confirmation.
            _hub.Events = new SendResult
            {
                Success = true, StatusCode = 200,
                Content = Events(("ev1", "ACCEPTED", id, "2", DateTime.UtcNow), ("ev2", "ACCEPTED", Guid.NewGuid().ToString(), "1", DateTime.UtcNow))
            };
            Server.Reply(200, "{\"deliveryId\":\"d1\",\"orderId\":\"" + id + "\",\"orderDisplayId\":\"5\",\"customerName\":\"Maria\"," +
                              "\"merchant\":{\"id\":\"M1\",\"name\":\"Loja\"},\"externalTrackingURL\":\"https://track/9\"," +
                              "\"deliveryPrice\":{\"price\":{\"currency\":\"BRL\",\"value\":8}},\"events\":[{\"type\":\"ACCEPTED\",\"datetime\":\"2024-05-01T12:00:00\"}]}");

            var r = await Service().ReceberEventosAsync(OpenDeliveryOriginProvider.Logical);

            var evento = Assert.Single(r.Model);
            Assert.True(evento.Processed, evento.Message);
            Assert.Equal(StatusOrderIntegration.CONFIRMED, evento.Type);
            Assert.Equal(Prefix + "/v1/logistics/delivery/" + id, Server.Single().Path);
            Assert.Equal("https://track/9", Assert.Single(_repos.OrderShipping.Updated).TRACKINGURL);
            var order = Assert.Single(_repos.OrderIntegration.Rows);
            Assert.Equal(id, order.ORIGINALID);
            Assert.Equal((short)10, order.PROVIDERORIGIN);
            Assert.Equal("ev1", order.INTEGRATIONEVENTID);
            // The fee of 8 from deliveryPrice ends up in the processed JSON of the imported order.
            Assert.Contains("\"DeliveryFee\":8", order.JSON.PROCESSEDJSON);
            Assert.Equal(("ev1", StatusOrderIntegration.CONFIRMED, true), Assert.Single(_orderData.Tracking));
            var confirmed = Assert.Single(_hub.Confirmed);
            Assert.Equal("ev1", confirmed.EventID);
            Assert.Equal("M1", confirmed.MerchantID);
            Assert.Equal((short)10, confirmed.ProviderID);
        }

        [Fact]
        public async Task Event_whose_delivery_is_gone_is_confirmed_without_import()
        {
            var id = Guid.NewGuid().ToString();
            _repos.OrderShipping.Rows.Add(new OrderShipping { ID = 1, LOCALORDERID = 5, EXTERNALID = id });
            _hub.Events = new SendResult { Success = true, StatusCode = 200, Content = Events(("ev1", "ACCEPTED", id, "2", DateTime.UtcNow)) };
            // A 404 on the details counts as handled: the event is confirmed, so it is not offered
            // again, and nothing is imported.
            Server.Reply(404, "{\"title\":\"not found\",\"status\":404}");

            var r = await Service().ReceberEventosAsync(OpenDeliveryOriginProvider.Logical);

            Assert.True(Assert.Single(r.Model).Processed);
            Assert.Empty(_repos.OrderIntegration.Rows);
            Assert.Single(_hub.Confirmed);
        }

        [Fact]
        public async Task Event_failing_on_a_server_error_stays_unconfirmed()
        {
            var id = Guid.NewGuid().ToString();
            _repos.OrderShipping.Rows.Add(new OrderShipping { ID = 1, LOCALORDERID = 5, EXTERNALID = id });
            _hub.Events = new SendResult { Success = true, StatusCode = 200, Content = Events(("ev1", "ACCEPTED", id, "2", DateTime.UtcNow)) };
            // A 502 leaves the event unconfirmed with the body as its message, so a later poll can
            // retry it. No tracking event is written.
            Server.Reply(502, "bad gateway");

            var r = await Service().ReceberEventosAsync(OpenDeliveryOriginProvider.Logical);

            var evento = Assert.Single(r.Model);
            Assert.False(evento.Processed);
            Assert.Equal("bad gateway", evento.Message);
            Assert.Empty(_hub.Confirmed);
            Assert.Empty(_orderData.Tracking);
        }

        [Fact]
        public async Task Unauthorized_event_page_is_refused()
        {
            _hub.Events = new SendResult { Success = false, StatusCode = 401, Content = "" };

            // A refused event page raises a rule validation error, while a missing provider raises
            // a plain Exception.
            await Assert.ThrowsAsync<Consumer.CommonObjects.RuleValidationException>(() => Service().ReceberEventosAsync(OpenDeliveryOriginProvider.Logical));
            await Assert.ThrowsAsync<Exception>(() => Service().ReceberEventosAsync(null));
        }
    }

    public class OpenDeliveryConversionTests
    {
        [Fact]
        public void Takeout_order_without_delivery_converts_as_takeout()
        {
            // Property names are matched case-insensitively against the camelCase JSON.
            var order = System.Text.Json.JsonSerializer.Deserialize<OrderDetail>("{\"id\":\"od1\",\"type\":\"TAKEOUT\",\"createdAt\":\"2024-05-01T12:00:00Z\"," +
                "\"merchant\":{\"id\":\"M1\",\"name\":\"Loja\"},\"customer\":{\"id\":\"c1\",\"name\":\"Maria\"},\"items\":[],\"payments\":{\"methods\":[]}," +
                "\"takeout\":{\"mode\":\"DEFAULT\",\"takeoutDateTime\":\"2024-05-01T12:30:00Z\"}," +
                "\"total\":{\"itemsPrice\":{\"value\":30},\"otherFees\":{\"value\":0},\"discount\":{\"value\":0},\"orderAmount\":{\"value\":30}}}",
                new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });

            // No lookups are needed here, so the lookup service that finds nothing is enough.
            var pedido = new OpenDeliveryDataService(new TestLogger(), new TestRepositories(), new NoConsumerData())
                .ConverterPedidoOpenDeliveryEmPedidoConsumer(OrderOriginProvider.Keeta, order);

            Assert.Equal(OrderType.TAKEOUT, pedido.OrderType);
            Assert.Null(pedido.DeliveryDetails);
            // The UTC takeout time is converted to local time.
            Assert.Equal(new DateTime(2024, 5, 1, 12, 30, 0, DateTimeKind.Utc).ToLocalTime(), pedido.Takeout.TakeoutDateTime);
        }
    }

    public class OpenDeliveryMerchantTests : OpenDeliveryTestBase
    {
        private readonly FakeOrderHub _hub = new FakeOrderHub();
        /// <summary>
        /// The callback reads this field each time it runs, so a test can change the consumer token
        /// before calling the service.
        /// </summary>
        private string _consumerToken = "CT";

        private OpenDeliveryMerchantService Service() => new OpenDeliveryMerchantService(Logger,
            new ConsumerSettingsModel { GetAccessTokenCallback = () => Task.FromResult(_consumerToken) }, AppSettings, _hub, Auth());

        /// <summary>
        /// Each access builds a new DTO for provider 10, sub-provider 2.
        /// </summary>
        private static MerchantDto Merchant => new MerchantDto { ProviderID = 10, SubProviderID = 2, MerchantID = "M1" };

        [Fact]
        public async Task Merchant_is_sent_to_and_removed_from_the_hub()
        {
            Assert.True((await Service().EnviarMerchantAsync(Merchant)).Success);
            Assert.True((await Service().RemoverMerchantAsync(Merchant)).Success);
            // The fake hub sends removal through the save path, so both calls are listed in Saved.
            Assert.Equal(2, _hub.Saved.Count);
            Assert.Equal("M1", _hub.Saved[0].MerchantID);
        }

        [Fact]
        public async Task Hub_failure_is_reported()
        {
            _hub.Failure = new InvalidOperationException("hub fora");

            // A hub exception becomes an unsuccessful result, not a thrown exception.
            Assert.False((await Service().EnviarMerchantAsync(Merchant)).Success);
        }

        [Fact]
        public async Task Merchant_needs_the_secret_and_the_consumer_token()
        {
            _consumerToken = "";
            var semToken = await Assert.ThrowsAsync<Exception>(() => Service().EnviarMerchantAsync(Merchant));
            // The token stays empty here, yet the test expects the configuration message, so
            // RemoverMerchantAsync checks the secret before the token.
            Config.ClientSecret = null;
            var semSegredo = await Assert.ThrowsAsync<Exception>(() => Service().RemoverMerchantAsync(Merchant));

            Assert.Equal("Não foi possível obter o token do Consumer.", semToken.Message);
            Assert.Equal("Configuração da OpenDelivery inválida.", semSegredo.Message);
            // Both failures happen before the hub is called.
            Assert.Empty(_hub.Saved);
        }

        [Fact]
        public async Task Merchant_credentials_are_checked_with_the_partner()
        {
            Server.Reply(403, "{}");

            var r = await Service().ValidarCredenciaisAsync(Config);

            Assert.False(r.Success);
            Assert.Contains("Credenciais recusadas", r.Message);
            // The merchant service checks credentials through the partner's token endpoint.
            Assert.Equal(Prefix + "/oauth/token", Server.Single().Path);
        }
    }
}
