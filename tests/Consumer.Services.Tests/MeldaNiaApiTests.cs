/*
 * Tests of the MeldaNia side of the online-order service, with a LoopbackServer standing in for
 * both the platform API and its sales API. Each test queues canned replies on the server and signs
 * in through the auth service against it. Where needed, `Plataforma` points the process-wide
 * MeldaNia client at the server. The test then calls one service method and checks the result, the
 * requests the server recorded and the rows left in MELDANIAPEDIDO and CONFIGURACAO. The MeldaNia
 * client and the MeldaniaVersao setting are shared state, so each test that changes them puts them
 * back in its `finally` block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Consumer.ServiceAbstractions.Services.Auth.AuthModels;
using Consumer.Services.PedidoOnline;
using MeldaNia.ApiServices.Api;
using MeldaNia.Dto;
using Newtonsoft.Json;
using Tests.Shared;
using Xunit;

namespace Consumer.Services.Tests
{
    /// <summary>
    /// Orders and menu of the own web menu (MeldaNia), with the platform's API (MeldaniaApi, set as
    /// the host sets it through ApiHelper) and its sales API played by the loopback server.
    /// </summary>
    public partial class PedidoOnlineTests
    {
        /// <summary>
        /// Builds a one-item platform order whose total is quantity times price (2 x 40 = 80 for
        /// order 5570). The same `codigo` is used as the order code, the consumer code and the
        /// client-name suffix. A fresh GUID per call gives each order its own sales-API path.
        /// </summary>
        private static MdPedidoDto PedidoMd(long codigo, int detalhe, decimal quantidade, decimal preco) => new MdPedidoDto
        {
            Codigo = codigo, CodigoGuid = Guid.NewGuid(), CodigoConsumidor = codigo, CodigoTipoEntrega = 2, DataInsert = DateTime.Now,
            ValorItens = quantidade * preco, ValorTotal = quantidade * preco,
            MdClienteDto = new MdClienteDto { Nome = "Cliente " + codigo, Telefone01 = "41999885570" },
            MdItensDto = new List<MdPedidoItemDto> { new MdPedidoItemDto { Codigo = 1, CodigoProdutoDetalhe = detalhe, NomeProduto = "Pizza", Quantidade = quantidade, ValorUnitario = preco } }
        };

        /// <summary>
        /// Restarts the shared client with the server's address plus "/api/v1" and a fixed access
        /// token. The first test later expects that base path and that token as a Bearer
        /// Authorization header.
        /// </summary>
        private static void Plataforma(string endereco) =>
            ApiHelper.InicializarMeldaNiaApiClient(new MeldaniaApiOptions { BaseAddress = endereco + "/api/v1", AccessToken = "tok-5570" }, restart: true);

        [Fact]
        public async Task Fila_do_MeldaNia_guarda_os_pendentes_e_atender_um_cria_o_pedido_com_itens()
        {
            var pizza = Produto("Pizza 5570", 40m);
            // Two pending orders for the same pizza variant, 2 units and 1 unit, so serving only
            // the first can be told apart from serving both.
            var (primeiro, segundo) = (PedidoMd(5570, pizza, 2, 40m), PedidoMd(5571, pizza, 1, 40m));
            var auth = _db.Criador().CriarAuthService();
            // The sandbox is built on the server's address, so the sign-in calls answered by the
            // "/auth" route reach this same server.
            using (var api = new LoopbackServer())
            using (new AuthPagamentoTests.SandboxLocal(api.BaseAddress))
            {
                // The platform: pending orders, their status (3, waiting to be served), the sign-in and the sales API.
                for (var i = 0; i < 6; i++)
                    api.Reply(r => r.Path.EndsWith("/mdcardapio/pedidos") ? (200, JsonConvert.SerializeObject(new[] { primeiro, segundo }), "application/json")
                        : r.Path.EndsWith("/auth") ? (200, AuthPagamentoTests.Tokens(AuthPagamentoTests.Jwt("5570", 30), ""), "application/json")
                        : r.Method == "GET" && r.Path.EndsWith("/status") ? (200, "3", "application/json")
                        : (200, "{}", "application/json"));
                // Any request the routes don't match gets an empty JSON object with status 200,
                // which covers writes such as the status PUT.
                try
                {
                    Plataforma(api.BaseAddress);
                    // Logging out first means the following SaveCredentials performs a fresh
                    // sign-in against the "/auth" reply.
                    auth.Logout("inicio 5570");
                    _db.Ok(auth.SaveCredentials(new ConsumerAuthSettings { User = "caixa5570", Password = "senha5570", Code = 5570 }));
                    var servico = Servico();

                    // Both queued orders come back from the queue check, and its first request is
                    // the pending-order GET filtered by status 0.
                    Assert.Equal(2, _db.Ok(await servico.MeldaNia.ChecarEProcessarFilaPedidosAsync()).Model.Count);
                    Assert.Equal(("GET", "/api/v1/mdcardapio/pedidos", "?status=0", "Bearer tok-5570"), (api[0].Method, api[0].Path, api[0].Query, api[0].Header("Authorization")));
                    // Both orders are stored locally but not yet linked to a POS order, which is
                    // what makes them pending.
                    Assert.Equal(2, Contar("SELECT COUNT(*) FROM MELDANIAPEDIDO WHERE CODIGOPEDIDOMELDANIA IN (5570, 5571) AND CODIGOPEDIDOCONSUMER IS NULL"));

                    // The order is served from the JSON stored on its MELDANIAPEDIDO row and
                    // identified by its GUID, not its numeric code.
                    var dto = new PedidoOnlineDto { OrigemPedido = OrigemPedidoOnline.MeldaNia, CodigoPedido = primeiro.CodigoGuid.ToString(),
                        Json = (string)_db.Sql("SELECT JSON FROM MELDANIAPEDIDO WHERE CODIGOPEDIDOMELDANIA = 5570") };
                    var codigo = _db.Ok(await servico.AtenderPedido(dto, null, 5500, autoImprimirCozinha: true)).Model.CodigoPedidoIntegrado;

                    // The captured log becomes the failure text if no order code was produced.
                    Assert.True(codigo > 0, _db.Log.ToString());
                    // The POS order holds the 2 pizzas of order 5570 only; the 1 unit of order
                    // 5571 must not appear.
                    Assert.Equal(2m, Convert.ToDecimal(_db.Sql("SELECT SUM(QUANTIDADE) FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0 AND CODIGOPRODUTODETALHE = @p1", codigo, pizza)));
                    // `Contar` reads the single column here, so this compares the linked POS order
                    // code rather than a row count.
                    Assert.Equal(codigo, Contar("SELECT CODIGOPEDIDOCONSUMER FROM MELDANIAPEDIDO WHERE CODIGOPEDIDOMELDANIA = 5570"));
                    Assert.Equal(1, Contar("SELECT COUNT(*) FROM MELDANIAPEDIDO WHERE CODIGOPEDIDOMELDANIA = 5571 AND CODIGOPEDIDOCONSUMER IS NULL"));
                    // Serving reports the new status to the sales API with a PUT on the order's
                    // GUID path.
                    Assert.Contains(api.Requests, r => r.Method == "PUT" && r.Path == $"/sales/orders/{primeiro.CodigoGuid}/status");
                }
                finally
                {
                    auth.Logout("fim 5570");
                    // Resetting to empty options keeps later tests from calling this disposed
                    // server.
                    ApiHelper.InicializarMeldaNiaApiClient(new MeldaniaApiOptions(), restart: true);
                }
            }
        }

        [Fact]
        public async Task Polling_cuja_confirmacao_falha_devolve_os_pedidos_ja_guardados()
        {
            var novo = PedidoMd(5580, Produto("Pizza 5580", 40m), 1, 40m);
            var auth = _db.Criador().CriarAuthService();
            // The current version setting is read first so the `finally` block can restore it.
            var versao = _db.Sql("SELECT VALOR FROM CONFIGURACAO WHERE PARAMETRO = 'MeldaniaVersao'");
            using (var api = new LoopbackServer())
            using (new AuthPagamentoTests.SandboxLocal(api.BaseAddress))
            {
                // The platform: a package with one new order, the order itself, the sign-in, and an ack that fails.
                for (var i = 0; i < 6; i++)
                    api.Reply(r => r.Path.EndsWith("/auth") ? (200, AuthPagamentoTests.Tokens(AuthPagamentoTests.Jwt("5580", 30), ""), "application/json")
                        : r.Path == "/polling/polling" ? (200, "{\"pollingPackageId\":\"pk-5580\",\"orders\":[{\"id\":\"" + novo.CodigoGuid + "\",\"status\":0}]}", "application/json")
                        : r.Path == "/polling/polling/ack" ? (500, "Ack 5580 fora do ar", "text/plain")
                        : (200, JsonConvert.SerializeObject(novo), "application/json"));
                try
                {
                    Plataforma(api.BaseAddress);
                    // Version 2 is written and the cached MeldaNia config is reloaded with
                    // `force`, so the polling call sees the new value.
                    _db.Sql("UPDATE CONFIGURACAO SET VALOR = '2' WHERE PARAMETRO = 'MeldaniaVersao'");
                    Consumer.Services.V20.ConfiguracaoFlyweight.GetMeldaNiaConfig(force: true);
                    auth.Logout("inicio 5580");
                    _db.Ok(auth.SaveCredentials(new ConsumerAuthSettings { User = "caixa5580", Password = "senha5580", Code = 5580 }));

                    // The order is saved before the ack; the failed response still hands it on.
                    var falha = await Servico().MeldaNia.MeldaNiaPollingAsync();
                    Assert.False(falha.Success);
                    Assert.Contains(api.Requests, r => r.Path == "/polling/polling/ack");
                    // The response fails because of the 500 ack, yet its model still carries order
                    // 5580, which was stored before the ack.
                    Assert.Equal(new[] { 5580L }, falha.Model.Select(p => p.CODIGOPEDIDOMELDANIA));
                }
                finally
                {
                    auth.Logout("fim 5580");
                    // Restores the saved version and reloads the cache again, so no other test
                    // inherits version 2.
                    _db.Sql("UPDATE CONFIGURACAO SET VALOR = @p0 WHERE PARAMETRO = 'MeldaniaVersao'", versao);
                    Consumer.Services.V20.ConfiguracaoFlyweight.GetMeldaNiaConfig(force: true);
                    ApiHelper.InicializarMeldaNiaApiClient(new MeldaniaApiOptions(), restart: true);
                }
            }
        }

        [Fact]
        public async Task Pedido_ja_atendido_no_pdv_nao_e_recusado_na_plataforma()
        {
            var atendido = PedidoMd(5585, Produto("Pizza 5585", 40m), 1, 40m);
            // A POS order plus a MELDANIAPEDIDO row that links the platform GUID to it marks the
            // platform order as already served.
            var pedido = _db.Inserir("INSERT INTO PEDIDOS (NUMERO, DATAABERTURA, NOME) VALUES (5585, CURRENT_TIMESTAMP, 'MeldaNia 5585')");
            _db.Sql("INSERT INTO MELDANIAPEDIDO (CODIGOPEDIDOMELDANIA, GUIDPEDIDOMELDANIA, CODIGOPEDIDOCONSUMER, DATAINSERT) VALUES (5585, @p0, @p1, CURRENT_TIMESTAMP)", atendido.CodigoGuid.ToString(), pedido);
            var auth = _db.Criador().CriarAuthService();
            using (var api = new LoopbackServer())
            using (new AuthPagamentoTests.SandboxLocal(api.BaseAddress))
            {
                // Only sign-in replies are needed; a refusal that reached the platform would show
                // up as a PUT among the recorded requests.
                for (var i = 0; i < 3; i++)
                    api.Reply(r => r.Path.EndsWith("/auth") ? (200, AuthPagamentoTests.Tokens(AuthPagamentoTests.Jwt("5585", 30), ""), "application/json") : (200, "{}", "application/json"));
                try
                {
                    auth.Logout("inicio 5585");
                    _db.Ok(auth.SaveCredentials(new ConsumerAuthSettings { User = "caixa5585", Password = "senha5585", Code = 5585 }));

                    var recusa = await Servico().MeldaNia.RecusarPedidoMeldaNia(new PedidoOnlineViewModel { Json = JsonConvert.SerializeObject(atendido) }, "Sem entregador");
                    Assert.False(recusa.Success);
                    // The refusal fails, and its message names the POS order that already serves
                    // the platform order.
                    Assert.Contains(pedido.ToString(), recusa.Message);
                    Assert.DoesNotContain(api.Requests, r => r.Method == "PUT");
                }
                finally { auth.Logout("fim 5585"); }
            }
        }

        [Fact]
        public async Task Cardapio_do_MeldaNia_e_lido_e_erro_da_plataforma_volta_com_a_mensagem_dela()
        {
            using (var api = new LoopbackServer())
            {
                try
                {
                    Plataforma(api.BaseAddress);
                    var meldaNia = Servico().MeldaNia;
                    // Two replies in order: "true" for the existence check, then the menu whose
                    // `Url` should be saved.
                    api.Reply(200, "true").Reply(200, JsonConvert.SerializeObject(new MdCardapioDto { Url = "bar-5575", Nome = "Bar 5575", Codigo = 5575, MeldaniaVersao = 2, DataUltimaPublicacao = DateTime.Now }));
                    Assert.True(_db.Ok(await meldaNia.VerificarConfiguracaoAsync()).Model);
                    // Verification first asks whether the menu exists, then reads it.
                    Assert.Equal(("/api/v1/mdcardapio/existe", "/api/v1/mdcardapio"), (api[0].Path, api[1].Path));
                    // The menu's `Url` is stored as the EnderecoMeldania setting.
                    Assert.Equal("bar-5575", _db.Sql("SELECT VALOR FROM CONFIGURACAO WHERE PARAMETRO = 'EnderecoMeldania'"));

                    // A server error (retried as a GET, then given up) comes back with the server's own message.
                    for (var i = 0; i < 4; i++)
                        api.Reply(500, "Plataforma 5575 fora do ar", "text/plain");
                    var falha = await meldaNia.ChecarEProcessarFilaPedidosAsync();
                    // The body text of the 500 reply becomes the response message.
                    Assert.Equal((false, "Plataforma 5575 fora do ar"), (falha.Success, falha.Message));
                }
                finally { ApiHelper.InicializarMeldaNiaApiClient(new MeldaniaApiOptions(), restart: true); }
            }
        }
    }
}
