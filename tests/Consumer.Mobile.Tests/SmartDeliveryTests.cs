/*
 * Drives the Smart Delivery web endpoints end to end through a logged-in HTTP client from the
 * shared MobileHost. It checks both the JSON the endpoints return and the order status and
 * grouping rows left in the database. Each test seeds its own delivery orders and logs in. It then
 * lists the orders and groups them, and finally either ungroups one (v1) or dispatches the route
 * (v2).
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Consumer.Mobile.Tests
{
    /// <summary>Smart Delivery (v1 and v2): the delivery orders listed, grouped into a route and moved along.</summary>
    [Collection(MobileCollection.Name)]
    public class SmartDeliveryTests
    {
        private readonly MobileHost _app;
        public SmartDeliveryTests(MobileHost app) { _app = app; }

        /// <summary>
        /// Blocks on the async call and fails the test with the URL and the whole response when the
        /// status is not 200, so a failing endpoint shows where it broke. The body comes back as
        /// raw text for substring checks.
        /// </summary>
        private string Get(System.Net.Http.HttpClient http, string url)
        {
            var resposta = http.GetAsync(url).Result;
            Assert.True(resposta.StatusCode == HttpStatusCode.OK, url + ": " + resposta);
            return resposta.Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void V1_lista_para_produzir_agrupa_em_producao_para_entrega_e_desagrupa()
        {
            // Seeds two orders at different latitudes; the values returned here are what the
            // listings carry as orderId.
            var longe = _app.Entrega(8101, -23.60);
            var perto = _app.Entrega(8102, -23.51);
            using (var http = _app.Cliente())
            {
                // Login answers with a redirect on success; every later request goes through this
                // same client.
                Assert.Equal(HttpStatusCode.Redirect, _app.Entrar(http, MobileHost.Login, MobileHost.Senha).StatusCode);
                // The trailing comma keeps a longer id that starts with the same digits from
                // matching.
                Assert.Contains($"\"orderId\":{longe},", Get(http, "SmartDelivery/ParaProduzir/GetOrders"));

                // Both ids are posted under the repeated key Selecteds; after grouping, both
                // orders read status P and leave the to-produce list.
                var grupo = _app.Post(http, "SmartDelivery/ParaProduzir/DoGroup", "Selecteds", longe.ToString(), "Selecteds", perto.ToString());
                Assert.Contains("\"Success\":true", grupo.Content.ReadAsStringAsync().Result);
                Assert.Equal(("P", "P"), (_app.Status(longe), _app.Status(perto)));
                Assert.DoesNotContain($"\"orderId\":{longe},", Get(http, "SmartDelivery/ParaProduzir/GetOrders"));
                var emProducao = Get(http, "SmartDelivery/EmProducao/GetOrders");
                Assert.True(emProducao.Contains($"\"orderId\":{perto},"), emProducao);
                // The for-delivery list is only checked for a successful answer, not for these
                // orders.
                Assert.Contains("\"Success\":true", Get(http, "SmartDelivery/ParaEntrega/GetOrders"));

                // Only the nearer order is ungrouped; this endpoint reports through IsSucess
                // rather than Success.
                var desfeito = _app.Post(http, "SmartDelivery/EmProducao/UndoGroup", "orderId", perto.ToString());
                Assert.Contains("\"IsSucess\":true", desfeito.Content.ReadAsStringAsync().Result);
                // Ungrouping leaves the delivery status as it was (P): the order leaves the route only.
                Assert.Null(_app.Sql("SELECT CODIGOPEDIDO FROM PEDIDOGRUPOENTREGA WHERE CODIGOPEDIDO = @p0", perto));
                // The other order stays in the in-production list while the ungrouped one drops
                // out of it.
                emProducao = Get(http, "SmartDelivery/EmProducao/GetOrders");
                Assert.Contains($"\"orderId\":{longe},", emProducao);
                Assert.DoesNotContain($"\"orderId\":{perto},", emProducao);
            }
        }

        [Fact]
        public void V2_lista_pedidos_agrupa_em_rota_e_despacha()
        {
            var pedido = _app.Entrega(8201, -23.55);
            using (var http = _app.Cliente())
            {
                Assert.Equal(HttpStatusCode.Redirect, _app.Entrar(http, MobileHost.Login, MobileHost.Senha).StatusCode);
                Assert.Contains($"\"orderId\":{pedido},", Get(http, "SmartDeliveryV2/Pedidos/GetOrders"));

                // The v2 grouping answers with the new route id. The regex takes the digits after
                // groupId and yields an empty string when success is not true or the shape
                // differs, and the next assert then shows the whole body.
                var agrupado = _app.Post(http, "SmartDeliveryV2/Roteirizacao/DoGroup", "Selecteds", pedido.ToString()).Content.ReadAsStringAsync().Result;
                var grupo = Regex.Match(agrupado, "\"success\":true,\"errorMessage\":[^,]*,\"groupId\":(\\d+)").Groups[1].Value;
                Assert.True(grupo != "", agrupado);
                Assert.Contains($"\"groupId\":{grupo},", Get(http, "SmartDeliveryV2/Rotas/GetGroups"));

                // Dispatches the route with confirmarNaoProntos sent as true; the order's status
                // then reads S.
                var despacho = _app.Post(http, "SmartDeliveryV2/Rotas/SaiuParaEntrega", "groupId", grupo, "confirmarNaoProntos", "true").Content.ReadAsStringAsync().Result;
                Assert.Contains("\"success\":true", despacho);
                Assert.Equal("S", _app.Status(pedido));
            }
        }
    }
}
