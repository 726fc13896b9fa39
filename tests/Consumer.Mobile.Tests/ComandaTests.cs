/*
 * Drives the Comanda web app over HTTP as the signed-in waiter. It opens table 7, adds one unit of
 * the fixture's product, posts the review form, pays the order with the fixture's payment form and
 * reads the cash register status. After each write, the database is checked directly by SQL.
 * Between the review and the payment, the order is processed the way the POS server would process
 * it.
 */
using System;
using System.Net;
using Xunit;

namespace Consumer.Mobile.Tests
{
    /// <summary>Comanda: a waiter opens table 7, adds an item, sends it, pays it and sees the cash register.</summary>
    [Collection(MobileCollection.Name)]
    public class ComandaTests
    {
        private readonly MobileHost _app;
        public ComandaTests(MobileHost app) { _app = app; }

        [Fact]
        public void Garcom_abre_mesa_lanca_item_paga_e_ve_o_caixa()
        {
            using (var http = _app.Cliente())
            {
                Assert.Equal(HttpStatusCode.Redirect, _app.Entrar(http, MobileHost.Login, MobileHost.Senha).StatusCode);

                var mesa = http.GetAsync("Comanda/Pedido/Create?numero=7").Result;
                Assert.Equal(HttpStatusCode.OK, mesa.StatusCode);
                // Fields go as name/value pairs, and the JSON reply shows the first item of the
                // order at Sequence 1.
                var item = _app.Post(http, "Comanda/Pedido/AddOrDel", "qtde", "1", "codigoProduto", _app.Produto.ToString());
                Assert.Contains("\"Itens\":{\"Sequence\":1", item.Content.ReadAsStringAsync().Result);

                var revisao = http.GetStringAsync("Comanda/Pedido/Review").Result;
                // The review form is posted with every named field scraped from the page, hidden
                // values included.
                var enviado = _app.Post(http, "Comanda/Pedido/Review", MobileHost.Formulario(revisao, "/Pedido/Review"));
                Assert.Equal("/Comanda", enviado.Headers.Location?.OriginalString.TrimEnd('/'));
                // Table 7's open order: the one whose closing date is still null.
                var pedido = Convert.ToInt32(_app.Sql("SELECT CODIGO FROM PEDIDOS WHERE NUMERO = 7 AND DATAFECHAMENTO IS NULL"));
                // One unit of a product priced 12 gives 12 across the undeleted items.
                Assert.Equal(12m, Convert.ToDecimal(_app.Sql("SELECT SUM(QUANTIDADE * VALORUNITARIO) FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0 AND DATADELETE IS NULL", pedido)));

                // Payments wait for the POS server to process the order the mobile sent.
                _app.ProcessarComoConsumerAgent(pedido);
                var tela = http.GetAsync($"Comanda/Pagamento/AddPagamento?formaPagamento={_app.FormaPagamento}&codigoPedido={pedido}").Result;
                Assert.Equal(HttpStatusCode.OK, tela.StatusCode);
                var campos = MobileHost.Formulario(tela.Content.ReadAsStringAsync().Result, "/Pagamento/AddPagamento");
                // In the name/value array, the value sits right after its name, so index plus one
                // is overwritten.
                campos[Array.IndexOf(campos, "ValorRecebido") + 1] = "12";
                var pago = _app.Post(http, "Comanda/Pagamento/AddPagamento", campos);
                // A successful payment redirects towards /Home/Pagamento.
                Assert.Contains("/Home/Pagamento", pago.Headers.Location?.OriginalString);
                Assert.Equal(12m, Convert.ToDecimal(_app.Sql("SELECT SUM(VALOR) FROM PAGAMENTOS WHERE CODIGOPEDIDO = @p0 AND CODIGOFORMAPAGAMENTO = @p1 AND DATADELETE IS NULL", pedido, _app.FormaPagamento)));

                var caixa = http.GetStringAsync("Comanda/Caixa/Status").Result;
                Assert.Contains(_app.Caixa.ToString(), caixa);
                // The fixture opens the register with 100, and either decimal separator is
                // accepted.
                Assert.Matches("100[.,]00", caixa);
            }
        }
    }
}
