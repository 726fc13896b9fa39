/*
 * Exercises the Entregador API client against the shared loopback server from EntregadorServer.
 * For each operation it checks the HTTP method, path, headers and body sent, and how the reply
 * becomes a response with Success, ErrorMessage and Model, failures and unreadable bodies
 * included. Each test calls Fresh to drop earlier requests, sets the reply, runs one call, then
 * reads the recorded request and the MemoryLogger entries. The tests share one server through the
 * collection, so xUnit runs them one after another rather than in parallel.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ApiClient.Abstractions.Entregador.Modelos;
using ApiClient.Abstractions.Entregador.Modelos.Restaurantes;
using Consumer.CommonObjects;
using EntregadorApi;
using Xunit;
using Tests.Shared;

namespace Consumer.Providers.Tests.Entregador
{
    [Collection("Entregador")]
    public class EntregadorClientTests
    {
        private readonly EntregadorServer fixture;
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test starts with an empty
        /// logger.
        /// </summary>
        private readonly MemoryLogger logger = new MemoryLogger();

        public EntregadorClientTests(EntregadorServer fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// A null token leaves GetAccessTokenCallback null, the case the no-token tests need;
        /// otherwise the callback hands back the given token.
        /// </summary>
        private EntregadorApiManager Manager(string token = "tok-1") =>
            new EntregadorApiManager(logger) { GetAccessTokenCallback = token == null ? (Func<Task<string>>)null : () => Task.FromResult(token) };

        private EntregadorOperacoes Operacoes(string token = "tok-1") => new EntregadorOperacoes(logger, Manager(token));

        /// <summary>
        /// Every authenticated call must carry a Bearer token, accept JSON and identify itself in
        /// User-Agent.
        /// </summary>
        private static void AssertClientHeaders(RecordedRequest sent, string token = "tok-1")
        {
            Assert.Equal("Bearer " + token, sent.Header("Authorization"));
            Assert.Equal("application/json", sent.Header("Accept"));
            Assert.Contains("(+https://www.vendor.example)", sent.Header("User-Agent"));
        }

        [Fact]
        public async Task GerenciarPerfil_posts_profile_and_reads_answer()
        {
            // Fresh clears the recorded requests, and Reply sets the status and body the server
            // answers with.
            var server = fixture.Fresh().Reply(200, "{\"success\":true,\"error_Message\":null}");

            var response = await Operacoes().GerenciarPerfilAsync(new UpdateRestaurant { Id = "r-1" });

            var sent = server.Single();
            Assert.Equal("POST", sent.Method);
            Assert.Equal("/api/v1/Restaurant/CreateOrUpdateProfile", sent.Path);
            AssertClientHeaders(sent);
            Assert.Equal("application/json; charset=utf-8", sent.ContentType);
            Assert.Equal("{\"Id\":\"r-1\"}", sent.Body);
            // Success covers the call itself, while Model.Success is the flag read from the reply
            // body.
            Assert.True(response.Success);
            Assert.True(response.Model.Success);
        }

        [Fact]
        public async Task GerenciarPerfil_server_error_gives_fixed_message_and_logs_the_call()
        {
            // On a 500 the operation swaps the server text for a fixed message. It logs an Alert
            // naming the path and status, and logs the sent body as its own entry.
            var server = fixture.Fresh().Reply(500, "{\"success\":false}");

            var response = await Operacoes().GerenciarPerfilAsync(new UpdateRestaurant { Id = "r-2" });

            Assert.Single(server.Requests);
            Assert.False(response.Success);
            Assert.Equal("Ocorreu um erro ao gerenciar perfil do restaurante.", response.ErrorMessage);
            Assert.Contains(logger.Entries, e => e.Status == EntryStatus.Alert && e.Message.Contains("CreateOrUpdateProfile") && e.Message.Contains("InternalServerError"));
            Assert.Contains(logger.Entries, e => e.Message == "{\"Id\":\"r-2\"}");
        }

        [Fact]
        public async Task GerenciarPerfil_unreadable_answer_is_a_failure()
        {
            // A 200 whose body is HTML rather than JSON gets the same fixed failure message as a
            // server error.
            fixture.Fresh().Reply(200, "<html>not json</html>", "text/html");

            var response = await Operacoes().GerenciarPerfilAsync(new UpdateRestaurant { Id = "r-3" });

            Assert.False(response.Success);
            Assert.Equal("Ocorreu um erro ao gerenciar perfil do restaurante.", response.ErrorMessage);
        }

        [Fact]
        public async Task ObterPosicao_gets_positions_and_skips_couriers_without_one()
        {
            // The second courier has a null lastGeolocation, so only d-1 becomes a tracking entry.
            var server = fixture.Fresh().Reply(200,
                "{\"success\":true,\"content\":[" +
                "{\"id\":\"d-1\",\"lastGeolocation\":{\"latitude\":-23.5505,\"longitude\":-46.6333,\"dateTimeInsert\":\"2024-05-01T10:00:00Z\"}}," +
                "{\"id\":\"d-2\",\"lastGeolocation\":null}]}");

            var response = await Operacoes().ObterPosicaoTodosEntregadoresAsync();

            var sent = server.Single();
            Assert.Equal("GET", sent.Method);
            Assert.Equal("/api/v1/Restaurant/AllDeliverymanPosition", sent.Path);
            AssertClientHeaders(sent);
            Assert.Equal("", sent.Body);
            Assert.True(response.Success);
            var tracking = Assert.Single(response.Model);
            Assert.Equal("d-1", tracking.DeliverymanId);
            Assert.Equal(-23.5505, tracking.Latitude);
            Assert.Equal(-46.6333, tracking.Longitude);
            // The time is compared in UTC so the check doesn't depend on the machine's time zone.
            Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0, DateTimeKind.Utc), tracking.LastUpdate.Value.ToUniversalTime());
        }

        [Fact]
        public async Task ObterPosicao_failed_answer_carries_the_server_message()
        {
            // The server's error_Message ends up in parentheses after the fixed text, and Model
            // comes back empty rather than null.
            fixture.Fresh().Reply(500, "{\"success\":false,\"error_Message\":\"restaurante sem perfil\"}");

            var response = await Operacoes().ObterPosicaoTodosEntregadoresAsync();

            Assert.False(response.Success);
            Assert.Equal("Ocorreu uma falha no recebimento do conteúdo da posição dos entregadores (restaurante sem perfil).", response.ErrorMessage);
            Assert.Empty(response.Model);
            Assert.Contains(logger.Entries, e => e.Message.StartsWith("Resposta da posição: "));
        }

        [Fact]
        public async Task ObterEntregador_sends_digits_only_and_reads_answer()
        {
            var server = fixture.Fresh().Reply(200, "{\"success\":true}");

            // The document is sent with dots and dash stripped: 123.456.789-00 becomes
            // 12345678900. The log keeps only the first three digits, and the check for 456 shows
            // the rest never reaches it.
            var response = await Operacoes().ObterEntregadorCadastradoAppAsync("123.456.789-00");

            var sent = server.Single();
            Assert.Equal("GET", sent.Method);
            Assert.Equal("/api/v1/Restaurant/GetDeliverymanByMainDocument/12345678900", sent.Path);
            AssertClientHeaders(sent);
            Assert.True(response.Success);
            Assert.True(response.Model.Success);
            Assert.Contains(logger.Entries, e => e.Message == "Obtenção da entregador: 123");
            Assert.DoesNotContain(logger.Entries, e => e.Message.Contains("456"));
        }

        [Fact]
        public async Task ObterEntregador_empty_answer_is_not_found()
        {
            // An empty 200 body is read as the courier not being found.
            fixture.Fresh().Reply(200, "");

            var response = await Operacoes().ObterEntregadorCadastradoAppAsync("12345678900");

            Assert.False(response.Success);
            Assert.Equal("Entregador não encontrado.", response.ErrorMessage);
        }

        [Fact]
        public async Task ObterEntregador_without_token_sends_nothing()
        {
            var server = fixture.Fresh();

            // With no token callback the call stops before any request, logs an Error and returns
            // a generic failure.
            var response = await Operacoes(token: null).ObterEntregadorCadastradoAppAsync("12345678900");

            Assert.Empty(server.Requests);
            Assert.False(response.Success);
            Assert.Equal("Não foi possível obter informações do entregador.", response.ErrorMessage);
            Assert.Contains(logger.Entries, e => e.Status == EntryStatus.Error && e.Message == "Não foi possível obter o token");
        }

        [Fact]
        public async Task AtualizarEndereco_puts_profile_and_succeeds_on_status_alone()
        {
            // A 204 with no body and no content type; success comes from the status alone.
            var server = fixture.Fresh().Reply(204, "", null);

            var response = await Operacoes().AtualizarEnderecoAsync(new UpdateRestaurant { Id = "r-4" });

            var sent = server.Single();
            Assert.Equal("PUT", sent.Method);
            Assert.Equal("/api/v1/Restaurant/UpdateProfile", sent.Path);
            AssertClientHeaders(sent);
            Assert.Equal("application/json; charset=utf-8", sent.ContentType);
            Assert.Equal("{\"Id\":\"r-4\"}", sent.Body);
            Assert.True(response.Success);
        }

        [Fact]
        public async Task AtualizarEndereco_server_error_gives_the_request_message()
        {
            // A 503 here gives the generic request error, not the profile message GerenciarPerfil
            // uses.
            fixture.Fresh().Reply(503, "{\"success\":false}");

            var response = await Operacoes().AtualizarEnderecoAsync(new UpdateRestaurant { Id = "r-5" });

            Assert.False(response.Success);
            Assert.Equal("Ocorreu um erro na requisição web com o Consumer Entregador.", response.ErrorMessage);
        }

        [Fact]
        public async Task EnviarPatch_sends_patch_and_keeps_error_body()
        {
            var server = fixture.Fresh().Reply(400, "{\"success\":false,\"error_Message\":\"pedido inválido\"}");

            // Calls the manager directly. On a 400 Success is false, but the raw error body is
            // kept as a string in Model.
            var response = await Manager().EnviarPatchAsync("api/v1/Restaurant/SyncOrderStatus", new RequestOptions(TimeSpan.FromSeconds(100)), "[{\"orderId\":7}]");

            var sent = server.Single();
            Assert.Equal("PATCH", sent.Method);
            Assert.Equal("/api/v1/Restaurant/SyncOrderStatus", sent.Path);
            AssertClientHeaders(sent);
            Assert.Equal("[{\"orderId\":7}]", sent.Body);
            Assert.False(response.Success);
            Assert.Equal("{\"success\":false,\"error_Message\":\"pedido inválido\"}", response.Model);
        }

        [Fact]
        public async Task EnviarDelete_without_authentication_sends_no_token()
        {
            var server = fixture.Fresh().Reply(200, "{\"success\":true}");

            // With autenticate set to false no Authorization header is sent, and the manager has
            // no token callback at all.
            var response = await Manager(token: null).EnviarDeleteAsync("api/v1/Restaurant/Deliveryman/d-1", new RequestOptions(TimeSpan.FromSeconds(15), autenticate: false));

            var sent = server.Single();
            Assert.Equal("DELETE", sent.Method);
            Assert.Equal("/api/v1/Restaurant/Deliveryman/d-1", sent.Path);
            Assert.Null(sent.Header("Authorization"));
            Assert.True(response.Success);
            Assert.Equal("{\"success\":true}", response.Model);
        }

        [Fact]
        public void ObterEndereco_takes_local_sandbox_address_only_when_it_is_http()
        {
            // Mono takes LocalApplicationData from XDG_DATA_HOME, so the variable is pointed at
            // the fixture folder and restored in finally.
            var previous = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            try
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", fixture.DataHome);

                // Spaces and the newline around the address in the file are trimmed.
                fixture.WriteSandboxAddress(" http://127.0.0.1:1/ \n");
                Assert.Equal("http://127.0.0.1:1/", EntregadorApiHelper.ObterEndereco(true).BaseAdress);

                // A non-http address in the file is ignored, and the sandbox default is used
                // instead.
                fixture.WriteSandboxAddress("ftp://127.0.0.1/");
                Assert.Equal("https://deliveryman-sandbox.api.example/", EntregadorApiHelper.ObterEndereco(true).BaseAdress);

                // With false the production address comes back, even while the file still holds an
                // address.
                Assert.Equal("https://deliveryman.api.example/", EntregadorApiHelper.ObterEndereco(false).BaseAdress);
            }
            finally
            {
                // Puts the loopback address back in the file so later reads of it point at the
                // shared server.
                fixture.WriteSandboxAddress(fixture.Server.BaseAddress + "/");
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", previous);
            }
        }
    }
}
