/*
 * Drives the mobile web app over HTTP as a signed-in waiter, then checks both the responses and
 * the database rows, read through _app.Sql. Each comanda test opens its own table number with
 * AbrirMesa, sends the order with Enviar, and then calls one endpoint: editing an item, adding one
 * more, paying and reversing, or listing items for SmartPos. The payment test first moves the
 * order's timestamps back and has the sales hub service process it, before any payment is made.
 * The PDV test stores only a SHA-256 hash of a token in CONFIGURACAO, then signs in by passing the
 * plain token in the query string.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using Consumer.Common.Db;
using Consumer.Services;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Xunit;

namespace Consumer.Mobile.Tests
{
    /// <summary>
    /// Comanda: an item's observations edited, "one more" of a sent item, the payments of a processed order
    /// listed and reversed, SmartPos listing the items; Smart Delivery: the PDV sign-in by token.
    /// </summary>
    [Collection(MobileCollection.Name)]
    public class ComandaItensPagamentosTests
    {
        /// <summary>
        /// Shared by every test in the collection; each test uses its own table number (21 to 24),
        /// and Enviar finds the order by that number.
        /// </summary>
        private readonly MobileHost _app;
        public ComandaItensPagamentosTests(MobileHost app) { _app = app; }

        /// <summary>A signed-in waiter opens the table and adds the product the given number of times.</summary>
        private HttpClient AbrirMesa(int numero, int itens)
        {
            var http = _app.Cliente();
            Assert.Equal(HttpStatusCode.Redirect, _app.Entrar(http, MobileHost.Login, MobileHost.Senha).StatusCode);
            Assert.Equal(HttpStatusCode.OK, http.GetAsync($"Comanda/Pedido/Create?numero={numero}").Result.StatusCode);
            for (var i = 0; i < itens; i++)
                Assert.Contains("\"Itens\":{\"Sequence\":" + (i + 1), _app.Post(http, "Comanda/Pedido/AddOrDel", "qtde", "1", "codigoProduto", _app.Produto.ToString()).Content.ReadAsStringAsync().Result);
            return http;
        }

        /// <summary>Sends the order from the review page; returns its code.</summary>
        private int Enviar(HttpClient http, int numero)
        {
            var revisao = http.GetStringAsync("Comanda/Pedido/Review").Result;
            Assert.Equal("/Comanda", _app.Post(http, "Comanda/Pedido/Review", MobileHost.Formulario(revisao, "/Pedido/Review")).Headers.Location?.OriginalString.TrimEnd('/'));
            // Picks the order by table number that is still unclosed, which is the one just sent.
            return Convert.ToInt32(_app.Sql("SELECT CODIGO FROM PEDIDOS WHERE NUMERO = @p0 AND DATAFECHAMENTO IS NULL", numero));
        }

        /// <summary>
        /// Asserts OK with the URL, the response and its body in the failure message, then returns
        /// the body.
        /// </summary>
        private string Get(HttpClient http, string url)
        {
            var resposta = http.GetAsync(url).Result;
            Assert.True(resposta.StatusCode == HttpStatusCode.OK, url + ": " + resposta + "\n" + resposta.Content.ReadAsStringAsync().Result);
            return resposta.Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void Garcom_edita_a_observacao_de_um_item()
        {
            using (var http = AbrirMesa(21, 2))
            {
                var campos = MobileHost.Formulario(Get(http, "Comanda/Pedido/ItemPedido?codigo=2"), "/Pedido/ItemPedido");
                // The edit form's fields go back unchanged, with ObservacoesAdicionais added as an
                // extra name and value pair; the redirect returns to the order page.
                var salvo = _app.Post(http, "Comanda/Pedido/ItemPedido", campos.Concat(new[] { "ObservacoesAdicionais", "sem gelo" }).ToArray());
                Assert.Contains("/Pedido/Create", salvo.Headers.Location?.OriginalString);
                var pedido = Enviar(http, 21);
                Assert.Equal(2, Convert.ToInt32(_app.Sql("SELECT COUNT(*) FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0", pedido)));
                // ROWS 1 after ORDER BY CODIGO DESC takes the item with the highest code, which
                // must hold the note as DETALHES.
                Assert.Equal("sem gelo", _app.Sql("SELECT DETALHES FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0 ORDER BY CODIGO DESC ROWS 1", pedido));
            }
        }

        [Fact]
        public void Garcom_lanca_mais_um_de_item_enviado()
        {
            using (var http = AbrirMesa(22, 1))
            {
                var pedido = Enviar(http, 22);
                // The order has one item, so the scalar query yields its code.
                var item = Convert.ToInt32(_app.Sql("SELECT CODIGO FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0", pedido));
                var resposta = _app.Post(http, "Comanda/Pedido/AddOneMore", "CodigoPedido", pedido.ToString(), "CodigoItem", item.ToString()).Content.ReadAsStringAsync().Result;
                Assert.Contains("\"success\":true", resposta);
                // The extra unit is a new, undeleted row with a higher code and quantity 1; the
                // sent item itself is not changed.
                Assert.Equal(1m, Convert.ToDecimal(_app.Sql("SELECT QUANTIDADE FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0 AND CODIGO > @p1 AND DATADELETE IS NULL", pedido, item)));
            }
        }

        [Fact]
        public void Pagamentos_do_pedido_processado_sao_listados_e_um_estornado()
        {
            using (var http = AbrirMesa(23, 2))
            {
                var pedido = Enviar(http, 23);
                // The POS server processes a mobile order some seconds after its last item: the clock is moved on.
                _app.Sql("UPDATE ITENSPEDIDO SET DATAHORACADASTRO = DATEADD(-1 MINUTE TO DATAHORACADASTRO) WHERE CODIGOPEDIDO = @p0", pedido);
                _app.Sql("UPDATE PEDIDOS SET DATAABERTURA = DATEADD(-1 MINUTE TO DATAABERTURA) WHERE CODIGO = @p0", pedido);
                // WriteLog is off for this factory; the order must be among those the hub
                // processes for the given tags, with at most 50 taken.
                using (var fabrica = new ServiceFactory(null, new DbAccessSettings(_app.ConnectionString) { WriteLog = false }))
                    Assert.Contains(pedido, fabrica.CriarVendaHubService().ProcessarPedidosMobilePorTag(new ProcessamentoMobileParam { Quantidade = 50, Tags = new[] { "M-NV", "M-P2" } }).Model);

                foreach (var valor in new[] { "10", "5" })
                {
                    // A fresh form is read for each payment; the fields are name and value pairs,
                    // so the value sits just after "ValorRecebido".
                    var campos = MobileHost.Formulario(Get(http, $"Comanda/Pagamento/AddPagamento?formaPagamento={_app.FormaPagamento}&codigoPedido={pedido}"), "/Pagamento/AddPagamento");
                    campos[Array.IndexOf(campos, "ValorRecebido") + 1] = valor;
                    Assert.Contains("/Home/Pagamento", _app.Post(http, "Comanda/Pagamento/AddPagamento", campos).Headers.Location?.OriginalString);
                }
                // LIST returns the codes as one comma-separated string, which is split into the
                // two payment codes.
                var pagamentos = _app.Sql("SELECT LIST(CODIGO) FROM PAGAMENTOS WHERE CODIGOPEDIDO = @p0", pedido).ToString().Split(',');
                var pagina = Get(http, $"Comanda/Home/Pagamento?codigoPedido={pedido}");
                // Either decimal separator is accepted, so the check holds under any culture the
                // page renders with.
                Assert.Matches("Dinheiro</td>\\s*<td>10[.,]00</td>", pagina);
                Assert.Matches("Dinheiro</td>\\s*<td>5[.,]00</td>", pagina);
                // The closing quote stops one code from matching the start of a longer one, such
                // as 1 inside 12.
                Assert.All(pagamentos, p => Assert.Contains("codigoPagamento=" + p + "\"", pagina));

                // The reversal takes the form's anti-forgery token and the payment's own order; a post without the
                // token, or naming another order, reverses nothing.
                var estorno = MobileHost.Formulario(pagina, "codigoPagamento=" + pagamentos[0]);
                Assert.DoesNotContain("\"Success\":true", _app.Post(http, $"Comanda/Pagamento/EstornarPagamento?codigoPedido={pedido}&codigoPagamento={pagamentos[0]}").Content.ReadAsStringAsync().Result);
                Assert.DoesNotContain("\"Success\":true", _app.Post(http, $"Comanda/Pagamento/EstornarPagamento?codigoPedido={pedido + 1}&codigoPagamento={pagamentos[0]}", estorno).Content.ReadAsStringAsync().Result);
                // After the two refused posts, the payment still has no deletion date.
                Assert.Equal(DBNull.Value, _app.Sql("SELECT DATADELETE FROM PAGAMENTOS WHERE CODIGO = @p0", pagamentos[0]));
                Assert.Contains("\"Success\":true", _app.Post(http, $"Comanda/Pagamento/EstornarPagamento?codigoPedido={pedido}&codigoPagamento={pagamentos[0]}", estorno).Content.ReadAsStringAsync().Result);
                pagina = Get(http, $"Comanda/Home/Pagamento?codigoPedido={pedido}");
                // After the reversal, the first payment's link is gone from the page and the
                // second payment's link is still there.
                Assert.DoesNotContain("codigoPagamento=" + pagamentos[0] + "\"", pagina);
                Assert.Contains("codigoPagamento=" + pagamentos[1] + "\"", pagina);
                Assert.NotNull(_app.Sql("SELECT DATADELETE FROM PAGAMENTOS WHERE CODIGO = @p0", pagamentos[0]));
            }
        }

        [Fact]
        public void SmartPos_lista_os_itens_do_pedido()
        {
            using (var http = AbrirMesa(24, 2))
            {
                var pedido = Enviar(http, 24);
                var itens = Get(http, $"Comanda/SmartPos/GetOrderItems?codigoPedido={pedido}");
                // The trailing comma in the expected text keeps an item code from matching a
                // longer one.
                foreach (var item in _app.Sql("SELECT LIST(CODIGO) FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0", pedido).ToString().Split(','))
                    Assert.Contains("\"Item\":{\"Codigo\":" + item + ",", itens);
            }
        }

        [Fact]
        public void Pdv_entra_com_o_token_certo_e_o_errado_vai_ao_login()
        {
            const string token = "token-do-pdv";
            string hash;
            // Lowercase hex of the SHA-256 of the token's UTF-8 bytes; only this hash is stored,
            // with the user code and an expiry 60 seconds ahead in UTC.
            using (var sha = SHA256.Create())
                hash = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(token)).Select(b => b.ToString("x2")));
            _app.Sql("UPDATE CONFIGURACAO SET VALOR = @p0 WHERE PARAMETRO = 'SdPdvAuthToken'",
                $"{{\"Hash\":\"{hash}\",\"CodUsuario\":{_app.Usuario},\"ExpiraUtc\":\"{DateTime.UtcNow.AddSeconds(60):yyyy-MM-ddTHH:mm:ssZ}\"}}");
            using (var http = _app.Cliente())
            {
                // A wrong token sends the client to the comanda login, and the app page still
                // redirects, so no session was opened.
                var errado = http.GetAsync("SmartDelivery/PdvAuth/Login?token=outro").Result;
                Assert.Contains("/Comanda/Account/Login", errado.Headers.Location?.OriginalString);
                Assert.Equal(HttpStatusCode.Redirect, http.GetAsync("SmartDelivery/App/Index").Result.StatusCode);

                // The right token redirects to /SmartDelivery, and the app page then answers OK.
                var certo = http.GetAsync("SmartDelivery/PdvAuth/Login?token=" + token).Result;
                Assert.Equal("/SmartDelivery", certo.Headers.Location?.OriginalString.TrimEnd('/'));
                Get(http, "SmartDelivery/App/Index");
            }
        }
    }
}
