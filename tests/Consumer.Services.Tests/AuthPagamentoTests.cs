/*
 * Integration tests against a shared database fixture and a loopback server, covering sign-in
 * tokens and online Pix charges. SandboxLocal writes local settings files that aim the auth and
 * payment hub addresses at the loopback server and turns the static sandbox flag on for the test's
 * duration. The auth tests cover four things: saving a login, which is stored encrypted in
 * CONFIGURACAOTEXTO; signing in; reusing a still-valid stored token from a second service
 * instance; and refreshing an expired one. The Pix tests cover the provider and settings rules and
 * the hub calls a charge makes: the payment-method lookup, then the charge, status check or
 * cancel. The returned transaction is copied by the tests into SOLICITACAOPAGAMENTO rows. All
 * tests in the collection share the database, the static flag and the settings files, which is why
 * they sit in one xUnit collection and do not run in parallel with each other.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using CALVONO.Common;
using Consumer.Common.Db;
using Consumer.CommonObjects;
using Consumer.ServiceAbstractions.Services.Auth.AuthModels;
using Consumer.ServiceAbstractions.Services.Financas;
using Consumer.ServiceAbstractions.Services.Financas.PixOnlineModels;
using Consumer.ServiceAbstractions.Services.Financas.SolicitacaoPagamentoModels;
using Consumer.Services.Auth;
using Consumer.Services.V20;
using Consumer.Services.V20.Financas;
using Tests.Shared;
using Xunit;

namespace Consumer.Services.Tests
{
    /// <summary>
    /// Cloud sign-in tokens (AuthService) and online Pix through the payment hub (PixOnlineService),
    /// with the charge recorded as a payment request (SOLICITACAOPAGAMENTO).
    /// </summary>
    [Collection(ServicosCollection.Name)]
    public class AuthPagamentoTests
    {
        /// <summary>
        /// Fixture supplied by xUnit for the collection; it holds the database shared by every test
        /// in it.
        /// </summary>
        private readonly ServicosFixture _db;
        public AuthPagamentoTests(ServicosFixture db) { _db = db; }


        /// <summary>
        /// Reads the raw stored value of a text parameter, so a test can see what was written
        /// (encrypted or empty). A missing row gives null through ?.ToString.
        /// </summary>
        private string Texto(string parametro) => _db.Sql("SELECT VALOR FROM CONFIGURACAOTEXTO WHERE PARAMETRO = @p0", parametro)?.ToString();

        /// <summary>An unsigned JWT whose "exp" lies the given minutes from now (negative: expired).</summary>
        internal static string Jwt(string sub, int minutos)
        {
            string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            var exp = DateTimeOffset.UtcNow.AddMinutes(minutos).ToUnixTimeSeconds();
            // sub is inserted unescaped, so it must be plain text without quotes.
            return B64("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + B64($"{{\"sub\":\"{sub}\",\"exp\":{exp}}}") + ".";
        }

        /// <summary>
        /// Body shaped like a sign-in or refresh reply; an empty refresh string is used where a
        /// test needs no usable refresh token.
        /// </summary>
        internal static string Tokens(string acesso, string refresh) => $"{{\"accessToken\":\"{acesso}\",\"refreshToken\":\"{refresh}\",\"tokenType\":\"Bearer\"}}";

        /// <summary>
        /// Sandbox mode with the code's own local settings files (auth and payment hub) pointing at the
        /// loopback server; on dispose the files are removed (or given back) and the flag restored.
        /// </summary>
        internal sealed class SandboxLocal : IDisposable
        {
            /// <summary>
            /// Captured at construction so Dispose puts back whatever value the flag had before the
            /// test.
            /// </summary>
            private readonly bool _sandbox = Sandbox.IsSandbox;
            /// <summary>
            /// The folder the local settings files are written to.
            /// </summary>
            private readonly string _pasta = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"CALVONO Tecnologia\CreateInstall");
            /// <summary>
            /// Recorded so Dispose removes the folder only when this instance created it.
            /// </summary>
            private readonly bool _pastaExistia;
            /// <summary>
            /// Each file path with its prior content, or null when the file did not exist, so
            /// Dispose can restore or delete it.
            /// </summary>
            private readonly (string Caminho, string Antes)[] _arquivos;

            public SandboxLocal(string endereco)
            {
                _pastaExistia = Directory.Exists(_pasta);
                Directory.CreateDirectory(_pasta);
                // Prior contents are read before anything is overwritten.
                _arquivos = new[] { "MeldaNiaApiSettings.config", "PaymentHubApi.config" }
                    .Select(n => Path.Combine(_pasta, n)).Select(c => (c, File.Exists(c) ? File.ReadAllText(c) : null)).ToArray();
                // Auth settings as JSON: sign-in goes to {endereco}/api/v1, so the auth tests see
                // /api/v1/auth and /api/v1/auth/refresh.
                File.WriteAllText(_arquivos[0].Caminho, $"{{\"AuthApiAddress\":\"{endereco}/api/v1\",\"SalesApiAddress\":\"{endereco}/sales\",\"PollingApiAddress\":\"{endereco}/polling\"}}");
                // The payment hub file holds only an address, so hub calls land under /api/v2, for
                // example /api/v2/payments.
                File.WriteAllText(_arquivos[1].Caminho, endereco + "/api/v2");
                Sandbox.IsSandbox = true;
            }

            public void Dispose()
            {
                // Files are deleted or rewritten before the folder is removed. Directory.Delete
                // without recursion needs an empty folder, which holds when the folder was created
                // here for just these two files.
                Sandbox.IsSandbox = _sandbox;
                foreach (var (caminho, antes) in _arquivos)
                    if (antes == null) File.Delete(caminho); else File.WriteAllText(caminho, antes);
                if (!_pastaExistia) Directory.Delete(_pasta);
            }
        }

        [Fact]
        public void Token_obtido_com_login_guardado_fica_cifrado_e_e_reusado()
        {
            using (var api = new LoopbackServer())
            using (new SandboxLocal(api.BaseAddress))
            {
                var auth = _db.Criador().CriarAuthService();
                try
                {
                    // The login saved for customer code 6500 is later sent as customerId in the
                    // sign-in body.
                    _db.Ok(auth.SaveCredentials(new ConsumerAuthSettings { User = "caixa6500", Password = "senha6500", Code = 6500 }));
                    // The plain user name must not appear in the stored text, which shows it is
                    // kept encrypted.
                    Assert.DoesNotContain("caixa6500", Texto("ConsumerAuthCredentials"));
                    Assert.Equal("caixa6500", _db.Ok(auth.GetCredentials()).Model.User);

                    var acesso = Jwt("6500", 30);
                    api.Reply(200, Tokens(acesso, Jwt("6500", 600)));
                    // AuthAsync with no arguments signs in with the saved login and returns the
                    // access token from the reply.
                    Assert.Equal(acesso, _db.Ok(auth.AuthAsync().GetAwaiter().GetResult()).Model);

                    var login = api.Single();
                    Assert.Equal(("POST", "/api/v1/auth"), (login.Method, login.Path));
                    foreach (var trecho in new[] { "\"caixa6500\"", "\"senha6500\"", "\"customerId\":6500" })
                        Assert.Contains(trecho, login.Body);
                    // Both tokens are stored encrypted.
                    Assert.False(string.IsNullOrEmpty(Texto("ConsumerAuthAccessToken")));
                    // The stored value differs from the token, so the token is not stored as plain
                    // text.
                    Assert.NotEqual(acesso, Texto("ConsumerAuthAccessToken"));

                    // Another service of the program gets the same valid token without a new sign-in.
                    Assert.Equal(acesso, _db.Ok(_db.Criador().CriarAuthService().GetRefreshedAccessTokenAsync().GetAwaiter().GetResult()).Model);
                    Assert.True(auth.ValidateAccessToken(acesso));
                    Assert.False(auth.ValidateAccessToken(Jwt("6500", -1)));

                    // Clearing the tokens keeps the saved login; the next token comes from a new sign-in with it.
                    auth.ClearTokens("limpeza 6500");
                    Assert.Equal("", Texto("ConsumerAuthAccessToken"));
                    Assert.Equal("caixa6500", _db.Ok(auth.GetCredentials()).Model.User);
                    var novo = Jwt("6501", 30);
                    api.Reply(200, Tokens(novo, ""));
                    // With no refresh token left, the token comes from a full sign-in using the
                    // saved login, hence /api/v1/auth and not /refresh.
                    Assert.Equal(novo, _db.Ok(auth.GetRefreshedAccessTokenAsync().GetAwaiter().GetResult()).Model);
                    Assert.Equal("/api/v1/auth", api[1].Path);
                }
                finally { auth.Logout("fim 6500"); }
            }
        }

        [Fact]
        public void Token_vencido_e_renovado_pelo_refresh_e_o_novo_par_guardado()
        {
            using (var api = new LoopbackServer())
            using (new SandboxLocal(api.BaseAddress))
            {
                var auth = _db.Criador().CriarAuthService();
                try
                {
                    // Clears any tokens and login left by earlier tests sharing the database.
                    auth.Logout("inicio 6510");
                    _db.Ok(auth.SaveCredentials(new ConsumerAuthSettings { User = "caixa6510", Password = "senha6510", Code = 6510 }));
                    var refresh = Jwt("6510", 600);
                    // The sign-in hands back an access token that expired five minutes ago and a
                    // refresh token valid for ten hours. The next call therefore has to refresh.
                    api.Reply(200, Tokens(Jwt("6510", -5), refresh));
                    auth.AuthAsync().GetAwaiter().GetResult();

                    var renovado = Jwt("6511", 30);
                    var novoRefresh = Jwt("6511", 600);
                    api.Reply(200, Tokens(renovado, novoRefresh));
                    Assert.Equal(renovado, _db.Ok(auth.GetRefreshedAccessTokenAsync().GetAwaiter().GetResult()).Model);
                    Assert.Equal("/api/v1/auth/refresh", api[1].Path);
                    // The refresh token stored by the first sign-in is the bearer credential of
                    // the refresh call.
                    Assert.Equal("Bearer " + refresh, api[1].Header("Authorization"));

                    // The new pair was stored: a refresh now sends the new refresh token.
                    api.Reply(200, Tokens(Jwt("6512", 30), novoRefresh));
                    // A new service instance is used, so the new refresh token in the header must
                    // come from storage, not from the first instance's memory.
                    _db.Ok(_db.Criador().CriarAuthService().AuthByRefreshTokenAsync().GetAwaiter().GetResult());
                    Assert.Equal("Bearer " + novoRefresh, api[2].Header("Authorization"));
                }
                finally { auth.Logout("fim 6510"); }
            }
        }

        [Fact]
        public void Falhas_do_login_credenciais_recusadas_erro_do_servidor_e_401_que_limpa_tudo()
        {
            using (var api = new LoopbackServer())
            using (new SandboxLocal(api.BaseAddress))
            {
                var auth = _db.Criador().CriarAuthService();
                try
                {
                    auth.Logout("inicio 6520");
                    // No saved login: refused without reaching the server.
                    var semLogin = auth.GetRefreshedAccessTokenAsync().GetAwaiter().GetResult();
                    Assert.False(semLogin.Success);
                    Assert.IsType<UnauthorizedAccessException>(semLogin.Exception);
                    Assert.Empty(api.Requests);

                    // A 401 gives Success false with the body's message and an
                    // UnauthorizedAccessException.
                    api.Reply(401, "{\"message\":\"Credenciais inválidas 6520\"}");
                    var recusado = auth.AuthAsync("caixa6520", "errada").GetAwaiter().GetResult();
                    Assert.Equal((false, "Credenciais inválidas 6520"), (recusado.Success, recusado.Message));
                    Assert.IsType<UnauthorizedAccessException>(recusado.Exception);

                    // A 500 carries the same message handling but a RuleValidationException
                    // instead.
                    api.Reply(500, "{\"message\":\"Falha 6520\"}");
                    var erro = auth.AuthAsync("caixa6520", "certa", 6520).GetAwaiter().GetResult();
                    Assert.Equal((false, "Falha 6520"), (erro.Success, erro.Message));
                    Assert.IsType<RuleValidationException>(erro.Exception);
                    Assert.Equal(2, api.Requests.Count); // a failed sign-in is not retried
                    // Neither failed sign-in stored an access token.
                    Assert.Equal("", Texto("ConsumerAuthAccessToken"));

                    // A sign-in that returns an expired token is not handed back.
                    _db.Ok(auth.SaveCredentials(new ConsumerAuthSettings { User = "caixa6521", Password = "senha6521", Code = 6521 }));
                    // Sign-in number three returns a token that expired a minute ago, which is
                    // refused with the fixed message below.
                    api.Reply(200, Tokens(Jwt("6521", -1), ""));
                    var vencido = auth.GetRefreshedAccessTokenAsync().GetAwaiter().GetResult();
                    Assert.Equal((false, "AccessToken inválido!"), (vencido.Success, vencido.Message));

                    // A refused refresh does not fall back to the saved login.
                    api.Reply(200, Tokens(Jwt("6522", -1), Jwt("6522", 600)));
                    auth.AuthAsync().GetAwaiter().GetResult();
                    api.Reply(401, "{\"message\":\"Refresh recusado 6522\"}");
                    var refresh = auth.GetRefreshedAccessTokenAsync().GetAwaiter().GetResult();
                    Assert.Equal((false, "Refresh recusado 6522"), (refresh.Success, refresh.Message));
                    // Five requests in all: two failed sign-ins, the expired-token sign-in, this
                    // sign-in and the refused refresh. No sign-in with the saved login followed
                    // the refusal.
                    Assert.Equal(5, api.Requests.Count);

                    // Only a 401 from a service clears the tokens and the saved login, and it is logged.
                    var resposta = new Consumer.Providers.Application.Models.Response();
                    // A 403 leaves the saved login in place, as the next assert shows.
                    resposta.SetStatusCode(System.Net.HttpStatusCode.Forbidden);
                    auth.ValidateResponse(resposta);
                    Assert.NotNull(_db.Ok(auth.GetCredentials()).Model);
                    // Counts the log rows written for an unauthorized reply, so the increase of
                    // exactly one can be checked.
                    const string logs = "SELECT COUNT(*) FROM LOGGERAL WHERE ORIGEM = 'ConsumerAuthCredentials' AND DESCRICAO = 'Unauthorized'";
                    var antes = Convert.ToInt32(_db.Sql(logs));
                    resposta.SetStatusCode(System.Net.HttpStatusCode.Unauthorized);
                    auth.ValidateResponse(resposta);
                    // After a 401 the saved login is gone and the refresh token is stored as an
                    // empty string.
                    Assert.Null(_db.Ok(auth.GetCredentials()).Model);
                    Assert.Equal("", Texto("ConsumerAuthRefreshToken"));
                    Assert.Equal(antes + 1, Convert.ToInt32(_db.Sql(logs)));
                }
                finally { auth.Logout("fim 6520"); }
            }
        }

        /// <summary>Pix settings of the establishment, given back afterwards.</summary>
        private IDisposable PixConfigurado(string provedor, string tokenIugu, string chaveConsumer, string tokenUsuario)
        {
            _db.IniciarComoPdv();
            // The four parameters are paired by index with the four arguments below.
            var parametros = new[] { ParametrosEnum.PixOnlineProvedor, ParametrosEnum.PixOnlineToken, ParametrosEnum.ConsumerPayChavePix, ParametrosEnum.PaymentHubUserToken };
            var valores = new[] { provedor, tokenIugu, chaveConsumer, tokenUsuario };
            using (var fabrica = _db.Fabrica())
            {
                var config = fabrica.CriarConfiguracaoService();
                // Current values are read before saving so the returned object can write them
                // back.
                var antes = parametros.Select(p => _db.Ok(config.Selecionar<string>(p)).Model).ToArray();
                for (var i = 0; i < parametros.Length; i++) _db.Ok(config.Salvar(parametros[i], valores[i]));
                // Called after the save, and again after the restore, around each change of these
                // four settings.
                ConfiguracaoFlyweight.ClearPixConfig();
                // Disposing the result writes the earlier values back through a new service
                // factory.
                return new Restaurar(() =>
                {
                    using (var f = _db.Fabrica())
                        for (var i = 0; i < parametros.Length; i++) f.CriarConfiguracaoService().Salvar(parametros[i], antes[i]);
                    ConfiguracaoFlyweight.ClearPixConfig();
                });
            }
        }

        /// <summary>
        /// Runs the given action once, on Dispose, so a restore can sit in a using block.
        /// </summary>
        private sealed class Restaurar : IDisposable
        {
            private readonly Action _acao;
            public Restaurar(Action acao) { _acao = acao; }
            public void Dispose() => _acao();
        }

        /// <summary>
        /// Hub payment body with a fixed amount of 45.90. The id seeds the other ids: 6532 gives
        /// authorization AUT6532, pixId E2E6532, transaction TX6532 and image QR6532.
        /// </summary>
        private static string Pagamento(int id, string status, string referencia = "REF6530") =>
            $"{{\"id\":{id},\"referenceId\":\"{referencia}\",\"status\":\"{status}\",\"paymentMethodName\":\"Pix ConsumerPay\"," +
            $"\"details\":{{\"amount\":45.90,\"authorizationCode\":\"AUT{id}\",\"pix\":{{\"pixId\":\"E2E{id}\",\"pixTransactionId\":\"TX{id}\",\"pixImageInBase64\":\"QR{id}\"}}}}}}";

        /// <summary>
        /// Copies a charge into a payment request record; EndToEndId here comes from the hub's
        /// pixId, for example E2E6532.
        /// </summary>
        private static SolicitacaoPagamentoDto Solicitacao(TransacaoPagamentoPix t) => new SolicitacaoPagamentoDto
        {
            DataHora = DateTime.Now, CodPedido = t.CodigoPedido, CodigoFormaPagamento = 21, CodigoOperadoraCartao = 0, Valor = t.ValorPix,
            IdPagamento = t.PagamentoId, IdReferencia = t.ReferenceId, IdTransacao = t.PixTransactionId, QrTransacao = t.PixImageInBase64,
            TipoTransacao = t.PaymentMethodName, Provedor = t.Provedor, Situacao = t.Status, IdEndToEnd = t.EndToEndId
        };

        [Fact]
        public void Cobranca_pix_criada_paga_e_cancelada_fica_registrada_na_solicitacao()
        {
            using (var hub = new LoopbackServer())
            using (new SandboxLocal(hub.BaseAddress))
            using (PixConfigurado("consumerpay", "", "chave6530", "user-6530"))
            using (var fabrica = _db.Fabrica())
            {
                var pix = fabrica.CriarPixOnlineService(null);
                pix.DefinicoesPagtoPix = new DefinicoesPagamentoPix { CodigoPedido = 6530, ValorPix = 45.90m, Nome = "Cliente 6530", Email = "c6530@exemplo.test", CnpjOuCpf = "65306530" };
                // Two replies in order: the payment-method list, then the created charge.
                hub.Reply(200, "[{\"id\":6531,\"name\":\"Pix\",\"provider\":\"consumerpay\",\"type\":\"pix\",\"enabled\":true}]");
                hub.Reply(200, Pagamento(6532, "Pending"));
                var criada = _db.Ok(pix.GerarPagamento().GetAwaiter().GetResult()).Model;
                // PagamentoId is the hub's numeric id as a string; EndToEndId comes from pixId.
                Assert.Equal(("6532", "Pending", "consumerpay", "TX6532", "E2E6532"), (criada.PagamentoId, criada.Status, criada.Provedor, criada.PixTransactionId, criada.EndToEndId));

                var metodos = hub[0];
                Assert.Equal(("GET", "/api/v2/payment-methods"), (metodos.Method, metodos.Path));
                // Only enabled Pix methods of the resolved provider are asked for.
                foreach (var trecho in new[] { "provider=consumerpay", "type=pix", "enabled=true" }) Assert.Contains(trecho, metodos.Query);
                // The user token is the PaymentHubUserToken setting saved by PixConfigurado.
                Assert.Equal("user-6530", metodos.Header("X-USER-TOKEN"));
                var cobranca = hub[1];
                Assert.Equal(("POST", "/api/v2/payments"), (cobranca.Method, cobranca.Path));
                foreach (var trecho in new[] { "\"paymentMethodId\":6531", "\"amount\":45.90", "Pedido 6530 - Pix Online", "\"Cliente 6530\"", "\"65306530\"" })
                    Assert.Contains(trecho, cobranca.Body);
                // An app token header is sent; only its presence is checked, not its value.
                Assert.False(string.IsNullOrEmpty(cobranca.Header("X-APP-TOKEN")));

                var solicitacoes = fabrica.CriarSolicitacaoPagamentoService(null);
                var codigo = _db.Ok(solicitacoes.Inserir(Solicitacao(criada))).Model;
                // The columns are joined with '|'; VALOR reads back with four decimals, so 45.90
                // becomes 45.9000.
                Assert.Equal("6532|TX6532|QR6532|consumerpay|Pending|E2E6532|45.9000",
                    _db.Sql("SELECT IDPAGAMENTO || '|' || IDTRANSACAO || '|' || QRTRANSACAO || '|' || PROVEDOR || '|' || SITUACAO || '|' || IDENDTOEND || '|' || VALOR FROM SOLICITACAOPAGAMENTO WHERE CODIGO = @p0", codigo));

                // Paid: the status check confirms it and the request is updated.
                hub.Reply(200, Pagamento(6532, "Pending"));
                hub.Reply(200, Pagamento(6532, "Confirmed"));
                var paga = _db.Ok(pix.VerificarStatus("6532").GetAwaiter().GetResult()).Model;
                // The authorization number comes from the payment's authorizationCode, AUT6532.
                Assert.Equal(("Confirmed", "Confirmed", "AUT6532"), (paga.Status, pix.DefinicoesPagtoPix.Situacao, pix.DefinicoesPagtoPix.NumeroAutorizacao));
                Assert.Equal(("/api/v2/payments/check-status", "/api/v2/payments/6532"), (hub[2].Path, hub[3].Path));
                Assert.Contains("\"paymentId\":\"6532\"", hub[2].Body);
                // The test copies the new status into the stored record itself and saves it.
                var dto = _db.Ok(solicitacoes.Selecionar(codigo)).Model;
                dto.Situacao = paga.Status;
                _db.Ok(solicitacoes.Salvar(dto));
                Assert.Equal("Confirmed", _db.Sql("SELECT SITUACAO FROM SOLICITACAOPAGAMENTO WHERE CODIGO = @p0", codigo));

                // A confirmed charge is not cancelled unless forced.
                hub.Reply(200, Pagamento(6532, "Confirmed"));
                hub.Reply(200, Pagamento(6532, "Confirmed"));
                Assert.Equal("Confirmed", _db.Ok(pix.CancelarPagamento("6532").GetAwaiter().GetResult()).Model.Status);
                Assert.DoesNotContain(hub.Requests.ToList(), r => r.Path.EndsWith("/cancel"));

                // Cancelled: a second, pending charge is cancelled and its request recorded as such.
                hub.Reply(200, "[{\"id\":6531,\"name\":\"Pix\"}]");
                hub.Reply(200, Pagamento(6533, "Pending", "REF6533"));
                var segunda = _db.Ok(pix.GerarPagamento().GetAwaiter().GetResult()).Model;
                var codigo2 = _db.Ok(solicitacoes.Inserir(Solicitacao(segunda))).Model;
                // hub[7] is the second charge POST: 0 to 1 first charge, 2 to 3 status check, 4 to
                // 5 refused cancel's check, 6 methods, 7 charge. Same amount and order, so the
                // body difference lies in the reference.
                Assert.NotEqual(hub[1].Body, hub[7].Body); // a fresh reference per charge
                // Four replies for the cancel: the status-check pair (hub[8], hub[9]), the cancel
                // itself at hub[10], then the final read at hub[11] returning Canceled.
                hub.Reply(200, Pagamento(6533, "Pending", "REF6533"));
                hub.Reply(200, Pagamento(6533, "Pending", "REF6533"));
                hub.Reply(200, "{}");
                hub.Reply(200, Pagamento(6533, "Canceled", "REF6533"));
                var cancelada = _db.Ok(pix.CancelarPagamento("6533").GetAwaiter().GetResult()).Model;
                Assert.Equal("/api/v2/payments/cancel", hub[10].Path);
                Assert.Contains("\"paymentId\":\"6533\"", hub[10].Body);
                // After cancelling, PagamentoId is cleared to null while Situacao keeps Canceled.
                Assert.Equal(("Canceled", null, "Canceled"), (cancelada.Status, pix.DefinicoesPagtoPix.PagamentoId, pix.DefinicoesPagtoPix.Situacao));
                dto = _db.Ok(solicitacoes.Selecionar(codigo2)).Model;
                dto.Situacao = cancelada.Status;
                _db.Ok(solicitacoes.Salvar(dto));

                // Today from midnight to midnight of the next day.
                var hoje = new Intervalo<DateTime>(DateTime.Today, DateTime.Today.AddDays(1));
                // Filtered by provider, date and status Canceled, only the second record matches.
                Assert.Equal(new[] { codigo2 }, _db.Ok(solicitacoes.Pesquisar("consumerpay", hoje, null, "Canceled")).Model.Select(s => s.Codigo).ToArray());
                // Filtered by payment method name, with the order code narrowing results to this
                // test's rows; the second record is expected first.
                Assert.Equal(new[] { codigo2, codigo }, _db.Ok(solicitacoes.Pesquisar("consumerpay", hoje, "Pix ConsumerPay", null)).Model.Where(s => s.CodPedido == 6530).Select(s => s.Codigo).ToArray());

                // Checked as the Mobile app does, knowing only the charge id: the paid amount comes from the hub.
                var verificacao = fabrica.CriarPixOnlineService(null);
                // Only the charge id is known: no ValorPix is set.
                verificacao.DefinicoesPagtoPix = new DefinicoesPagamentoPix { CodigoPedido = 6530, PagamentoId = "6532" };
                hub.Reply(200, Pagamento(6532, "Confirmed"));
                hub.Reply(200, Pagamento(6532, "Confirmed"));
                Assert.Equal(45.90m, _db.Ok(verificacao.VerificarStatus("6532").GetAwaiter().GetResult()).Model.ValorPix);
            }
        }

        [Fact]
        public void Regras_do_provedor_e_falhas_da_cobranca_pix()
        {
            // The configured provider counts only with its credential; else the one that has it, iugu first.
            Assert.Equal("iugu", PixProviderResolver.Resolver(" IUGU ", "tok", ""));
            Assert.Equal("", PixProviderResolver.Resolver("iugu", "", "chave"));
            Assert.Equal("consumerpay", PixProviderResolver.Resolver("", "", "chave"));
            Assert.Equal("iugu", PixProviderResolver.Resolver(null, "tok", "chave"));

            using (var hub = new LoopbackServer())
            using (new SandboxLocal(hub.BaseAddress))
            {
                using (PixConfigurado("iugu", "", "chave6540", "user-6540"))
                using (var fabrica = _db.Fabrica())
                {
                    var pix = fabrica.CriarPixOnlineService(null);
                    pix.DefinicoesPagtoPix = new DefinicoesPagamentoPix { CodigoPedido = 6540, ValorPix = 10m };
                    // The configured provider has no token, so the charge stops with a
                    // configuration message before any hub call.
                    Assert.Equal("Provedor de Pagamentos não configurado.", pix.GerarPagamento().GetAwaiter().GetResult().Message);
                }
                using (PixConfigurado("iugu", "tok6541", "", ""))
                using (var fabrica = _db.Fabrica())
                {
                    var pix = fabrica.CriarPixOnlineService(null);
                    pix.DefinicoesPagtoPix = new DefinicoesPagamentoPix { CodigoPedido = 6541, ValorPix = 10m };
                    // An empty user token is refused by message, and a status check with no charge
                    // id returns null; neither reaches the hub.
                    Assert.Equal("Token não informado!", pix.GerarPagamento().GetAwaiter().GetResult().Message);
                    Assert.Null(pix.VerificarStatus(null).GetAwaiter().GetResult());
                }
                Assert.Empty(hub.Requests);

                // An empty provider with a token set resolves to the token's provider, as the
                // provider query field below shows.
                using (PixConfigurado("", "tok6542", "", "user-6542"))
                using (var fabrica = _db.Fabrica())
                {
                    var pix = fabrica.CriarPixOnlineService(null);
                    pix.DefinicoesPagtoPix = new DefinicoesPagamentoPix { CodigoPedido = 6542, ValorPix = 10m };
                    // No Pix method for the user: no charge is sent.
                    hub.Reply(200, "[]");
                    Assert.False(pix.GerarPagamento().GetAwaiter().GetResult().Success);
                    Assert.Contains("provider=iugu", hub.Single().Query);
                    // The hub refuses the charge: its message comes back.
                    hub.Reply(200, "[{\"id\":6543}]");
                    // A 422 refusal's errorMessage field becomes the result message.
                    hub.Reply(422, "{\"errorMessage\":\"Valor inválido 6542\"}");
                    var recusada = pix.GerarPagamento().GetAwaiter().GetResult();
                    Assert.Equal((false, "Valor inválido 6542"), (recusada.Success, recusada.Message));
                    // A failed status check is an error, and the stored state stays.
                    pix.DefinicoesPagtoPix.Situacao = "Pending";
                    hub.Reply(404, "{\"errorMessage\":\"Pagamento 6544 não encontrado\"}");
                    var status = pix.VerificarStatus("6544").GetAwaiter().GetResult();
                    Assert.Equal((false, "Pagamento 6544 não encontrado", "Pending"), (status.Success, status.Message, pix.DefinicoesPagtoPix.Situacao));
                    // Formatting ignores case for known statuses; an unknown status comes back as
                    // given.
                    Assert.Equal(("Confirmado", "Reconciliação Manual", "Outro"), (pix.StatusPixOnlineFormatado("CONFIRMED"), pix.StatusPixOnlineFormatado("manualReconciliation"), pix.StatusPixOnlineFormatado("Outro")));
                }
            }

            using (var fabrica = _db.Fabrica())
            {
                // An unused code fails with a message that names the code.
                var naoExiste = fabrica.CriarSolicitacaoPagamentoService(null).Selecionar(6549999);
                Assert.False(naoExiste.Success);
                Assert.Contains("6549999", naoExiste.Message);
            }
        }
    }
}
