/*
 * Tests the marketplace integration services against a LoopbackServer that plays the remote API.
 * Each test queues canned replies with Server.Reply, calls a service, then checks the result and
 * the requests the server recorded: method, path, query, headers and body. KeetaTestBase sets the
 * app secret on KeetaFlyweight, points the settings at the loopback address, and seeds an
 * in-memory settings store under (11, null) whose KeetaConfig the tests then read and change to
 * drive token renewal. Expected X-App-Signature values are recomputed with HMAC-SHA256 over the
 * full URL, the "&"-joined parameters and the body. The order tests use recording fakes, so they
 * can assert which local changes were made and which events were acknowledged.
 */
using Consumer.CommonObjects.Responses;
using DeliveryIntegration.Domain.Entities;
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Domain.Models.Keeta;
using DeliveryIntegration.Service;
using DeliveryIntegration.Service.Consumer;
using DeliveryIntegration.Service.Keeta;
using DeliveryIntegration.Service.Keeta.Services.Authorization;
using DeliveryIntegration.Service.Keeta.Services.Merchant;
using DeliveryIntegration.Service.Keeta.Services.Orders;
using DeliveryIntegration.Service.Keeta.Utils;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Xunit;
using Tests.Shared;

namespace Consumer.Delivery.Tests
{
    /// <summary>Keeta's marketplace API played by a loopback server.</summary>
    public abstract class KeetaTestBase : IDisposable
    {
        /// <summary>
        /// The service signs with this secret through OnlineSettings, and Hmac uses it to recompute
        /// the expected signature, so the two must match.
        /// </summary>
        protected const string Secret = "app-secret-for-tests";
        protected readonly LoopbackServer Server = new LoopbackServer();
        protected readonly KeetaTestSettings Settings;
        protected readonly MemorySettings AppSettings = new MemorySettings();
        protected readonly TestLogger Logger = new TestLogger();

        protected KeetaTestBase()
        {
            // OnlineSettings is static and so process-wide. Every test instance sets the same
            // value.
            KeetaFlyweight.OnlineSettings = new KeetaOnlineServiceSettings { AppSecret = Secret };
            Settings = new KeetaTestSettings { BaseUrl = Server.BaseAddress };
            // Tests read this entry back through Config, and 11 matches the PROVIDERORIGIN of the
            // order rows seeded below.
            AppSettings.Store[(11, null)] = new AppSettingsModel
            {
                KeetaConfig = new KeetaConfig { AuthorizationCode = "CODE", AuthorizationId = "AUTH9", MerchantId = "123" }
            };
        }

        /// <summary>
        /// Returns the Base64 HMAC-SHA256 of the UTF-8 text, keyed with Secret, in the form sent in
        /// X-App-Signature.
        /// </summary>
        protected static string Hmac(string data)
        {
            using (var h = new HMACSHA256(Encoding.UTF8.GetBytes(Secret)))
                return Convert.ToBase64String(h.ComputeHash(Encoding.UTF8.GetBytes(data)));
        }

        /// <summary>
        /// xUnit creates a new instance per test, so each test's server is stopped here.
        /// </summary>
        public void Dispose() => Server.Dispose();
    }

    public class KeetaSignatureTests
    {
        [Fact]
        public void Signature_is_hmac_sha256_of_url_sorted_params_and_body()
        {
            // The parameters are inserted b first, then a.
            var p = new System.Collections.Generic.Dictionary<string, object> { { "b", 2 }, { "a", 1 } };
            string expected;
            // The signed text is the URL, then "&a=1&b=2" sorted by key, then "&" and the body.
            using (var h = new HMACSHA256(Encoding.UTF8.GetBytes("s3")))
                expected = Convert.ToBase64String(h.ComputeHash(Encoding.UTF8.GetBytes("http://h/x&a=1&b=2&{\"k\":1}")));

            Assert.Equal(expected, SignatureUtils.GenerateSignature("http://h/x", p, "{\"k\":1}", "s3"));
            Assert.True(SignatureUtils.VerifySignature(expected, "http://h/x", p, "{\"k\":1}", "s3"));
            // The query string keeps insertion order, unlike the signature, which sorts by key.
            Assert.Equal("?b=2&a=1", UrlUtils.GetQueryString(p));
            // The two-argument overload with an empty string is expected to throw
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => SignatureUtils.GenerateSignature("http://h/x", ""));
        }
    }

    public class KeetaAuthorizationTests : KeetaTestBase
    {
        /// <summary>
        /// The scripted API answers refresh calls from its Refresh queue and records each call in
        /// Calls.
        /// </summary>
        private readonly ScriptedKeetaConsumerApi _consumerApi = new ScriptedKeetaConsumerApi();

        /// <summary>
        /// A new service is built on each call. Tests that depend on state kept between calls reuse
        /// one instance. The callback's token shows up in the recorded refresh call.
        /// </summary>
        private AuthKeetaService Service() => new AuthKeetaService(Logger,
            new ConsumerSettingsModel { ClientIdGestor = "G1", GetAccessTokenCallback = () => Task.FromResult("CONSUMER-TOKEN") },
            AppSettings, _consumerApi, new ApiKeetaAuthService(new WebRequestService(), Settings));

        /// <summary>
        /// Config is the live object in the store, so changes made by the service show up here.
        /// </summary>
        private KeetaConfig Config => AppSettings.Store[(11, null)].KeetaConfig;

        [Fact]
        public async Task Authorization_url_is_requested_and_the_redirect_filled_in()
        {
            // The returned URL has an empty redirectUri, which the service is expected to fill
            // with the given address.
            Server.Reply(200, "{\"merchantAuthorizationUrl\":\"https://k/auth?redirectUri=&state=1\"}");

            var r = await Service().GetAuthorizationUrlAsync("http://cb/ok");

            Assert.True(r.Success, r.Message);
            Assert.Equal("https://k/auth?redirectUri=http://cb/ok&state=1", r.Model);
            var req = Server.Single();
            Assert.Equal("GET", req.Method);
            Assert.Equal("/oauth/authorization/url", req.Path);
            Assert.Contains("clientId=APP1", req.Query);
            Assert.Contains("redirectUri=http://cb/ok", Uri.UnescapeDataString(req.Query));
        }

        [Fact]
        public async Task Authorization_url_error_body_becomes_the_message()
        {
            Server.Reply(400, "{\"title\":\"clientId invalido\",\"status\":400}");

            // With an empty redirect, the query is expected to carry the default callback address
            // from the settings.
            var r = await Service().GetAuthorizationUrlAsync("");

            Assert.False(r.Success);
            // The error body is reported as "title (status)".
            Assert.Equal("clientId invalido (400)", r.Message);
            Assert.Contains("redirectUri=http://callback.local/keeta", Uri.UnescapeDataString(Server.Single().Query));
        }

        [Fact]
        public async Task Saved_token_is_reused_without_any_call()
        {
            // The saved token expires in an hour, so no refresh call is expected.
            Config.AuthToken = "SAVED";
            Config.TokenExpiresIn = DateTime.Now.AddHours(1);
            Config.TokenCreatedAt = DateTime.Now;

            var r = await Service().GetAccessTokenAsync();

            Assert.Equal("SAVED", r.Model);
            Assert.Empty(_consumerApi.Calls);
        }

        [Fact]
        public async Task Expired_token_is_renewed_by_refresh_token_and_saved()
        {
            Config.AuthToken = "OLD";
            Config.RefreshToken = "R1";
            Config.TokenExpiresIn = DateTime.Now.AddMinutes(-1);
            // The refresh reply gives 7200 seconds of validity and a new refresh token.
            _consumerApi.Refresh.Enqueue(new SingleResponse<KeetaToken>(new KeetaToken { AccessToken = "NEW", RefreshToken = "R2", TokenExpirationTime = 7200 }));

            var r = await Service().GetAccessTokenAsync();

            Assert.True(r.Success, r.Message);
            Assert.Equal("NEW", r.Model);
            // The recorded call shows the consumer token, ClientIdGestor and the old refresh
            // token.
            Assert.Equal(new[] { "refresh:CONSUMER-TOKEN:G1:R1" }, _consumerApi.Calls);
            Assert.Equal("R2", Config.RefreshToken);
            // 7200 s is 120 minutes. Checking for more than 110 leaves slack, and the comparison
            // is against UtcNow.
            Assert.True(Config.TokenExpiresIn > DateTime.UtcNow.AddMinutes(110));
        }

        [Fact]
        public async Task Refused_refresh_disconnects_until_a_new_authorization()
        {
            Config.RefreshToken = "R1";
            // A 401 flagged permanent (last argument true) makes the refresh refusal final.
            _consumerApi.Refresh.Enqueue(new SingleResponse<KeetaToken>(new ConsumerApiException(401, "401", "refresh token expirado", true)));
            var service = Service();

            var first = await service.GetAccessTokenAsync();
            // The second call must fail without reaching the API again, since Calls stays at one.
            var second = await service.GetAccessTokenAsync();

            Assert.False(first.Success);
            Assert.IsType<IntegracaoDesconectadaException>(first.Exception);
            // Desconexao set in the store marks the integration as disconnected.
            Assert.NotNull(AppSettings.Store[(11, null)].Desconexao);
            Assert.False(second.Success);
            Assert.Single(_consumerApi.Calls);

            // The callback's code, authId and keetaMerchantId fill the config, and saving them
            // clears Desconexao.
            var saved = service.SaveAuthorizationData("http://cb/?code=C2&authId=A2&appId=5&timestamp=1&keetaMerchantId=456");

            Assert.True(saved.Success);
            Assert.Equal("C2", Config.AuthorizationCode);
            Assert.Equal("A2", Config.AuthorizationId);
            Assert.Equal("456", Config.MerchantId);
            Assert.Null(AppSettings.Store[(11, null)].Desconexao);
        }

        [Fact]
        public async Task Transient_failure_waits_before_trying_again()
        {
            Config.RefreshToken = "R1";
            // A 503 flagged not permanent is a transient failure.
            _consumerApi.Refresh.Enqueue(new SingleResponse<KeetaToken>(new ConsumerApiException(503, "503", "indisponivel", false)));
            var service = Service();

            var first = await service.GetAccessTokenAsync();
            var second = await service.GetAccessTokenAsync();

            Assert.False(first.Success);
            Assert.False(second.Success);
            // The second call is refused with a waiting message and no new call. No disconnection
            // is recorded.
            Assert.Contains("espera", second.Message);
            Assert.Single(_consumerApi.Calls);
            Assert.Null(AppSettings.Store[(11, null)].Desconexao);
        }

        [Fact]
        public void Callback_url_without_code_is_refused()
        {
            // Without a code nothing is saved, and the seeded "CODE" stays in place.
            var r = Service().SaveAuthorizationData("http://cb/?authId=A2");

            Assert.False(r.Success);
            Assert.Equal("CODE", Config.AuthorizationCode);
        }
    }

    public class KeetaMerchantTests : KeetaTestBase
    {
        /// <summary>
        /// FixedTokenAuth keeps the authorization flow out of the merchant tests.
        /// </summary>
        private MerchantKeetaService Service() => new MerchantKeetaService(Logger, new ConsumerSettingsModel(), Settings,
            AppSettings, new FixedTokenAuth(), new ApiKeetaMerchantService(new WebRequestService(), Settings));

        /// <summary>IAuthKeetaService that only hands out a fixed token.</summary>
        private class FixedTokenAuth : IAuthKeetaService
        {
            public Task<SingleResponse<string>> GetAccessTokenAsync(bool forceRefresh = false) => Task.FromResult(new SingleResponse<string>("TOKEN-K"));
            public Task<SingleResponse<string>> GetAuthorizationUrlAsync(string redirectUrl) => throw new NotSupportedException();
            public IExecutionResponse ClearAuthentication() => throw new NotSupportedException();
            public IExecutionResponse SaveAuthorizationData(string url) => throw new NotSupportedException();
        }

        [Fact]
        public async Task Authorized_stores_are_listed_with_a_signed_request()
        {
            // One authorized shop on a single page of ten.
            Server.Reply(200, "{\"userId\":1,\"brandId\":2,\"brandName\":\"Marca\",\"authorizedShops\":[{\"id\":99,\"name\":\"Loja Centro\"}],\"page\":{\"pageNum\":1,\"pageSize\":10,\"totalPage\":1,\"totalCount\":1}}");

            var r = await Service().GetAuthorizedStoresAsync();

            Assert.True(r.Success, r.Message);
            var loja = Assert.Single(r.Model.Convert());
            Assert.Equal("99", loja.Id);
            Assert.Equal("Loja Centro", loja.Nome);
            var req = Server.Single();
            // AUTH9 is the seeded AuthorizationId.
            Assert.Equal("/oauth/authorized/AUTH9/merchantInfo", req.Path);
            Assert.Equal("?pageNum=1&pageSize=10", req.Query);
            Assert.Equal("Bearer TOKEN-K", req.Header("Authorization"));
            // A GET has no body, so the signed text ends with the sorted parameters and no
            // trailing "&".
            Assert.Equal(Hmac(Server.BaseAddress + "/oauth/authorized/AUTH9/merchantInfo&pageNum=1&pageSize=10"), req.Header("X-App-Signature"));
        }

        [Fact]
        public async Task Error_inside_a_200_answer_is_reported()
        {
            // An error inside a 200 body is reported as "message (code)".
            Server.Reply(200, "{\"code\":1001,\"message\":\"assinatura invalida\"}");

            var r = await Service().GetAuthorizedStoresAsync();

            Assert.False(r.Success);
            Assert.Equal("assinatura invalida (1001)", r.Message);
        }

        [Fact]
        public async Task Error_status_answer_is_reported()
        {
            Server.Reply(403, "{\"title\":\"sem permissao\",\"status\":403}");

            var r = await Service().GetAuthorizedStoresAsync();

            Assert.False(r.Success);
            Assert.Equal("sem permissao (403)", r.Message);
        }

        [Fact]
        public async Task Onboarding_puts_the_signed_body()
        {
            // The reply repeats the body that is expected to be sent.
            Server.Reply(201, "{\"merchantURL\":{\"baseURL\":\"\",\"apiKey\":\"APP1\"},\"ordersWebhookURL\":\"\",\"keetaMerchantId\":123}");

            var r = await Service().PutMerchantOnboardingAsync();

            Assert.True(r.Success, r.Message);
            Assert.Equal(123, r.Model.keetaMerchantId);
            var req = Server.Single();
            Assert.Equal("PUT", req.Method);
            Assert.Equal("/v1/merchantOnboarding", req.Path);
            // merchantId=123 comes from the seeded MerchantId.
            Assert.Equal("?merchantId=123", req.Query);
            Assert.Equal("{\"merchantURL\":{\"baseURL\":\"\",\"apiKey\":\"APP1\"},\"ordersWebhookURL\":\"\",\"keetaMerchantId\":123}", req.Body);
            // With a body, the signed text is the URL, "&", the parameters, "&", then the body.
            Assert.Equal(Hmac(Server.BaseAddress + "/v1/merchantOnboarding&merchantId=123&" + req.Body), req.Header("X-App-Signature"));
        }
    }

    public class KeetaOrderTests : KeetaTestBase
    {
        private readonly TestRepositories _repos = new TestRepositories();
        private readonly RecordingOrderData _orderData = new RecordingOrderData();
        private readonly RecordingOpenDeliveryData _odData = new RecordingOpenDeliveryData();

        private KeetaOrdersService Service() => new KeetaOrdersService(Logger, _repos, new FixedToken(), AppSettings,
            new KeetaOrdersApi(new WebRequestService(), Settings), _orderData, _odData);

        /// <summary>
        /// A minimal order: no items, delivered by the marketplace.
        /// </summary>
        private const string OrderJson = "{\"id\":\"o1\",\"displayId\":\"A1\",\"type\":\"DELIVERY\",\"createdAt\":\"2024-05-01T12:00:00Z\"," +
            "\"merchant\":{\"id\":\"123\",\"name\":\"Loja\"},\"items\":[],\"delivery\":{\"deliveredBy\":\"MARKETPLACE\"}}";

        [Fact]
        public async Task Polled_events_create_the_order_and_are_acknowledged()
        {
            // The four replies are used in order: the poll, the read of order o1, the
            // acknowledgment of e1, and the acknowledgment of e2.
            Server.Reply(200, "[{\"eventId\":\"e1\",\"eventType\":\"CREATED\",\"orderId\":\"o1\",\"createdAt\":\"2024-05-01T12:00:00Z\",\"sourceAppId\":\"k\"}," +
                              "{\"eventId\":\"e2\",\"eventType\":\"SOMETHING_ELSE\",\"orderId\":\"o2\",\"createdAt\":\"2024-05-01T12:01:00Z\",\"sourceAppId\":\"k\"}]")
                  .Reply(200, OrderJson)
                  .Reply(200, "{}")
                  .Reply(200, "{}");

            var r = await Service().ReceberEventosAsync();

            Assert.True(r.Success, r.Message);
            var evento = Assert.Single(r.Model);
            Assert.Equal(StatusOrderIntegration.Sucesso, evento.Type);
            Assert.Equal(77, evento.OrderIntegrationId);
            Assert.Equal("A1", Assert.Single(_odData.Converted).DisplayId);

            var poll = Server[0];
            Assert.Equal("GET", poll.Method);
            Assert.Equal("/v1/events:polling", poll.Path);
            Assert.Equal("Bearer TOKEN-K", poll.Header("Authorization"));
            Assert.Equal("123", poll.Header("x-polling-merchants"));
            Assert.Equal(Hmac(Server.BaseAddress + "/v1/events:polling"), poll.Header("X-App-Signature"));

            Assert.Equal("/v1/orders/o1", Server[1].Path);

            var ack = Server[2];
            Assert.Equal("POST", ack.Method);
            Assert.Equal("/v1/events/acknowledgment", ack.Path);
            // Each event is acknowledged in its own request.
            Assert.Equal("[{\"id\":\"e1\",\"orderId\":\"o1\",\"eventType\":\"CREATED\"}]", ack.Body);
            Assert.Equal(Hmac(Server.BaseAddress + "/v1/events/acknowledgment&" + ack.Body), ack.Header("X-App-Signature"));
            // The unknown event type gives no result but is still acknowledged.
            Assert.Equal("[{\"id\":\"e2\",\"orderId\":\"o2\",\"eventType\":\"SOMETHING_ELSE\"}]", Server[3].Body);
        }

        [Fact]
        public async Task Event_whose_order_cannot_be_read_is_not_acknowledged()
        {
            // The order read fails with 500.
            Server.Reply(200, "[{\"eventId\":\"e1\",\"eventType\":\"CREATED\",\"orderId\":\"o1\",\"createdAt\":\"2024-05-01T12:00:00Z\"}]")
                  .Reply(500, "{\"title\":\"erro\",\"status\":500}");

            var r = await Service().ReceberEventosAsync();

            Assert.True(r.Success, r.Message);
            // Only the poll and the failed read reach the server, so event e1 is not acknowledged
            // and no result is returned.
            Assert.Empty(r.Model);
            Assert.Equal(2, Server.Requests.Count);
        }

        [Fact]
        public async Task Status_event_for_a_known_order_changes_it_locally()
        {
            // A known integration row 7 with original id o1 and provider 11.
            _repos.OrderIntegration.Rows.Add(new OrderIntegration { ID = 7, ORIGINALID = "o1", PROVIDERORIGIN = 11 });
            Server.Reply(200, "[{\"eventId\":\"e5\",\"eventType\":\"CANCELLED\",\"orderId\":\"o1\",\"createdAt\":\"2024-05-01T12:00:00Z\"}]");

            var r = await Service().ReceberEventosAsync();

            var evento = Assert.Single(r.Model);
            // CANCELLED maps to CANCELADO_PARCEIRO. No order is fetched, so the second request is
            // the acknowledgment.
            Assert.Equal(StatusOrderIntegration.CANCELADO_PARCEIRO, evento.Type);
            Assert.Equal((7, StatusOrderIntegration.CANCELADO_PARCEIRO), Assert.Single(_orderData.StatusChanges));
            Assert.Equal(2, Server.Requests.Count);
            Assert.Equal("/v1/events/acknowledgment", Server[1].Path);
        }

        [Fact]
        public async Task Status_event_whose_local_change_fails_is_not_acknowledged()
        {
            _repos.OrderIntegration.Rows.Add(new OrderIntegration { ID = 7, ORIGINALID = "o1", PROVIDERORIGIN = 11 });
            // The fake order data now reports that the local status change failed.
            _orderData.Result = false;
            Server.Reply(200, "[{\"eventId\":\"e5\",\"eventType\":\"CANCELLED\",\"orderId\":\"o1\",\"createdAt\":\"2024-05-01T12:00:00Z\"}]");

            var r = await Service().ReceberEventosAsync();

            Assert.Empty(r.Model);
            // Only the poll was sent, so the event is left unacknowledged.
            Assert.Single(Server.Requests);
        }

        [Fact]
        public async Task Confirmation_is_sent_signed_without_body()
        {
            _repos.OrderIntegration.Rows.Add(new OrderIntegration { ID = 7, ORIGINALID = "o1", PROVIDERORIGIN = 11 });
            Server.Reply(200, "{}");

            var r = await Service().AlterarStatusPedidoAsync(7, new OrderStatusChangeParam(StatusOrderIntegration.Confirmed));

            Assert.True(r.Success, r.Message);
            Assert.Equal((7, StatusOrderIntegration.Confirmed), Assert.Single(_orderData.StatusChanges));
            var req = Server.Single();
            Assert.Equal("POST", req.Method);
            Assert.Equal("/v1/orders/o1/confirm", req.Path);
            // A confirmation has no body, so the signature covers only the URL.
            Assert.Equal("", req.Body);
            Assert.Equal(Hmac(Server.BaseAddress + "/v1/orders/o1/confirm"), req.Header("X-App-Signature"));
        }

        [Fact]
        public async Task Status_refused_with_422_is_marked_as_already_done()
        {
            _repos.OrderIntegration.Rows.Add(new OrderIntegration { ID = 7, ORIGINALID = "o1", PROVIDERORIGIN = 11 });
            // 422 is treated as already done: the call is not a success, but the exception is both
            // idempotent-success and permanent.
            Server.Reply(422, "{\"code\":422,\"message\":\"pedido ja confirmado\"}");

            var r = await Service().AlterarStatusPedidoAsync(7, new OrderStatusChangeParam(StatusOrderIntegration.Confirmed));

            Assert.False(r.Success);
            var ex = Assert.IsType<IntegrationApiException>(r.Exception);
            Assert.True(ex.IdempotentSuccess);
            Assert.True(ex.IsPermanent);
            Assert.Equal("422", ex.ErrorCode);
            Assert.Contains("pedido ja confirmado", ex.Message);
        }

        [Fact]
        public async Task Status_server_error_is_a_transient_failure()
        {
            _repos.OrderIntegration.Rows.Add(new OrderIntegration { ID = 7, ORIGINALID = "o1", PROVIDERORIGIN = 11 });
            // A 503 gives an exception that is neither permanent nor idempotent-success.
            Server.Reply(503, "{\"title\":\"fora do ar\",\"status\":503}");

            var r = await Service().AlterarStatusPedidoAsync(7, new OrderStatusChangeParam(StatusOrderIntegration.Delivering));

            var ex = Assert.IsType<IntegrationApiException>(r.Exception);
            Assert.False(ex.IsPermanent);
            Assert.False(ex.IdempotentSuccess);
            // Delivering maps to the dispatch path.
            Assert.Equal("/v1/orders/o1/dispatch", Server.Single().Path);
        }

        [Fact]
        public async Task Unknown_order_is_not_sent()
        {
            // Code 8 has no integration row, so nothing is sent.
            var r = await Service().AlterarStatusPedidoAsync(8, new OrderStatusChangeParam(StatusOrderIntegration.Confirmed));

            Assert.False(r.Success);
            Assert.Empty(Server.Requests);
        }

        [Fact]
        public async Task Encrypted_customer_data_is_decrypted_in_one_batch()
        {
            // The first entry decrypts. The second carries errorCode 9 and an empty plain text.
            Server.Reply(200, "{\"plainInfos\":[{\"errorCode\":0,\"plainText\":\"41999990000\",\"cipherText\":\"ENC_P\"}," +
                              "{\"errorCode\":9,\"errorMsg\":\"x\",\"plainText\":\"\",\"cipherText\":\"ENC_S\"}]}");
            var pedido = new PedidoModel
            {
                Customer = new Customer { Phone = "ENC_P" },
                DeliveryDetails = new DeliveryIntegration.Domain.Models.Delivery { DeliveryAddress = new DeliveryAddress { StreetName = "ENC_S", City = "Curitiba" } }
            };

            var r = await Service().DecriptografarAsync(pedido);

            Assert.True(r.Success, r.Message);
            Assert.Equal("41999990000", pedido.Customer.Phone);
            // The entry that failed keeps its cipher text in place.
            Assert.Equal("ENC_S", pedido.DeliveryDetails.DeliveryAddress.StreetName);
            var req = Server.Single();
            Assert.Equal("/v1/batchDecrypt", req.Path);
            // Both cipher texts go in one batch, phone before street. City is not sent.
            Assert.Equal("{\"cipherTexts\":[{\"cipherText\":\"ENC_P\"},{\"cipherText\":\"ENC_S\"}]}", req.Body);
            Assert.Equal(Hmac(Server.BaseAddress + "/v1/batchDecrypt&" + req.Body), req.Header("X-App-Signature"));
        }
    }
}
