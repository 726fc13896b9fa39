/*
 * Exercises the delivery-routing service against the shared test database: raw SQL seeds a store
 * location and geocoded delivery orders, the service groups them into a route, ungroups, changes
 * statuses and dispatches, and the tests check the outcome by querying the tables directly. Each
 * order comes from Entrega, which inserts the client, address, order and delivery rows in that
 * order because each later row needs keys from the earlier ones. Async service calls are blocked
 * on with GetAwaiter().GetResult(), and successful results are read through _db.Ok(...).Model.
 */
using System;
using System.Linq;
using Consumer.Common.Db;
using Xunit;

namespace Consumer.Services.Tests
{
    /// <summary>Smart Delivery: delivery orders grouped into routes, ordered from the store, ungrouped and dispatched.</summary>
    [Collection(ServicosCollection.Name)]
    public class SmartDeliveryTests
    {
        /// <summary>
        /// Fixture shared by the whole test collection; xUnit builds a new test class per test, so
        /// IniciarComoPdv runs again before every test.
        /// </summary>
        private readonly ServicosFixture _db;
        public SmartDeliveryTests(ServicosFixture db)
        {
            _db = db;
            _db.IniciarComoPdv();
        }


        /// <summary>The store stands at -23.5,-46.6 (the first CONFIG row is the store).</summary>
        private void Loja()
        {
            // Updates every CONFIG row with no filter, so whichever row is read as the store gets
            // these coordinates.
            _db.Sql("UPDATE CONFIG SET LAT = -23.5, LON = -46.6");
        }

        /// <summary>An open delivery order (delivery type 1) with a geocoded address.</summary>
        private int Entrega(int numero, double lat, string status = "I")
        {
            var cliente = _db.Cliente("Cliente SD " + numero);
            // Longitude is fixed at -46.6, the same as the store, so an order's distance from the
            // store depends only on the latitude passed in.
            var endereco = _db.Inserir("INSERT INTO ENDERECO (CODIGOCONTATO, PRINCIPAL, LAT, LON, LOGRADOURO, NUMERO, DATAINSERT) VALUES (@p0, 1, @p1, -46.6, 'Rua SD', @p2, CURRENT_TIMESTAMP)", cliente, lat, numero.ToString());
            var pedido = _db.Inserir("INSERT INTO PEDIDOS (NUMERO, DATAABERTURA, NOME, TAG, CODIGOCONTATOCLIENTE) VALUES (@p0, CURRENT_TIMESTAMP, @p1, 'D', @p2)", numero, "SD " + numero, cliente);
            // Delivery rows default to status "I"; callers pass "A" or "C" to start an order ready
            // or cancelled.
            _db.Sql("INSERT INTO DELIVERY (CODIGOPEDIDO, CODIGOCONTATO, CODIGOTIPOENTREGA, CODIGOENDERECO, STATUS, NOME) VALUES (@p0, @p1, 1, @p2, @p3, @p4)", pedido, cliente, endereco, status, "SD " + numero);
            return pedido;
        }

        private int Sequencia(int pedido) => Convert.ToInt32(_db.Sql("SELECT SEQUENCIA FROM PEDIDOGRUPOENTREGA WHERE CODIGOPEDIDO = @p0", pedido));
        private string Status(int pedido) => _db.Sql("SELECT STATUS FROM DELIVERY WHERE CODIGOPEDIDO = @p0", pedido)?.ToString();

        [Fact]
        public void Rota_agrupa_pedidos_na_ordem_a_partir_da_loja_e_desagrupa()
        {
            Loja();
            // Longe is 0.10 degrees of latitude from the store (-23.60 vs -23.5) and perto only
            // 0.01, so routing from the store should visit perto first even though longe is listed
            // first below.
            var longe = Entrega(6101, -23.60);
            var perto = Entrega(6102, -23.51);
            var usuario = _db.Usuario("sd6100");
            using (var sd = _db.Criador().CriarSmartDeliveryV2Service())
            {
                Assert.Contains(_db.Ok(sd.ListarPedidosParaProduzir()).Model, p => p.orderId == longe);

                var grupo = _db.Ok(sd.AgruparPedidosManual(new[] { longe, perto }, usuario, null).GetAwaiter().GetResult()).Model;
                // Sequence numbers confirm the distance order: perto is 1 and longe is 2, not the
                // order the ids were passed in.
                Assert.Equal((1, 2), (Sequencia(perto), Sequencia(longe)));
                // Grouping moved both orders from "I" to "P".
                Assert.Equal(("P", "P"), (Status(longe), Status(perto)));
                Assert.Equal(usuario, Convert.ToInt32(_db.Sql("SELECT CODIGOUSUARIO FROM GRUPOENTREGA WHERE CODIGO = @p0", grupo)));
                Assert.DoesNotContain(_db.Ok(sd.ListarPedidosParaProduzir()).Model, p => p.orderId == longe);
                var rota = _db.Ok(sd.ListarGrupos().GetAwaiter().GetResult()).Model.Single(g => g.groupId == grupo);
                Assert.Equal(2, rota.items.Count);

                _db.Ok(sd.DesagruparPedido(perto, usuario).GetAwaiter().GetResult());
                // After perto leaves, longe is renumbered from 2 to 1, and the route stays
                // undeleted because it still holds an order.
                Assert.Equal(1, Sequencia(longe));
                Assert.Null(_db.Sql("SELECT CODIGOPEDIDO FROM PEDIDOGRUPOENTREGA WHERE CODIGOPEDIDO = @p0", perto));
                Assert.Null(_db.Sql("SELECT DATADELETE FROM GRUPOENTREGA WHERE CODIGO = @p0", grupo) as DateTime?);

                // The last order out deletes the route, which then takes no new orders.
                _db.Ok(sd.DesagruparPedido(longe, usuario).GetAwaiter().GetResult());
                Assert.NotNull(_db.Sql("SELECT DATADELETE FROM GRUPOENTREGA WHERE CODIGO = @p0", grupo) as DateTime?);
                // A deleted route refuses new orders, so grouping into it fails.
                Assert.False(sd.AgruparPedidosManual(new[] { perto }, usuario, grupo).GetAwaiter().GetResult().Success);
                Assert.DoesNotContain(_db.Ok(sd.ListarGrupos().GetAwaiter().GetResult()).Model, g => g.groupId == grupo);
            }
        }

        [Fact]
        public void Status_so_avanca_despacho_pede_confirmacao_e_pedido_em_rota_nao_reagrupa()
        {
            Loja();
            var pedido = Entrega(6111, -23.52);
            var pronto = Entrega(6112, -23.53, "A");
            var cancelado = Entrega(6113, -23.54, "C");
            var usuario = _db.Usuario("sd6110");
            int grupo;
            using (var sd = _db.Criador().CriarSmartDeliveryV2Service())
            {
                // A cancelled order cannot start a route.
                Assert.False(sd.AgruparPedidosManual(new[] { cancelado }, usuario, null).GetAwaiter().GetResult().Success);
                grupo = _db.Ok(sd.AgruparPedidosManual(new[] { pedido, pronto }, usuario, null).GetAwaiter().GetResult()).Model;
                Assert.Equal(("P", "A"), (Status(pedido), Status(pronto))); // a ready order keeps its status
                // An order already in a route cannot be grouped again.
                Assert.Contains("já pertence a uma rota", sd.AgruparPedidosManual(new[] { pedido }, usuario, null).GetAwaiter().GetResult().ErrorMessage);
                Assert.False(sd.DesagruparPedido(cancelado, usuario).GetAwaiter().GetResult().Success);

                // Going back from "P" to "I" is rejected, and "F" is not an allowed target at all.
                Assert.Contains("não é possível retroceder", sd.AlterarStatusPedido(pedido, "I", usuario).ErrorMessage);
                Assert.Contains("não permitido", sd.AlterarStatusPedido(pedido, "F", usuario).ErrorMessage);
                // A negative id matches no order, so the call fails.
                Assert.False(sd.AlterarStatusPedido(-6110, "A", usuario).Success);
                Assert.False(sd.AlterarStatusPedido(cancelado, "P", usuario).Success); // a cancelled order stays out of the flow
                Assert.Equal("C", Status(cancelado));

                // Dispatching a route with an order not ready asks for confirmation and dispatches nothing.
                var despacho = sd.SaiuParaEntregaGrupo(grupo, false, usuario);
                // Without confirmation, pedido (still "P") blocks dispatch, is reported as not
                // ready, and keeps its status.
                Assert.False(despacho.Success);
                Assert.True(despacho.Model.requiresConfirmation);
                Assert.Equal(pedido, despacho.Model.notReadyOrders.Single().orderId);
                Assert.Equal("P", Status(pedido));
                Assert.False(sd.SaiuParaEntregaGrupo(-6110, true, usuario).Success);

                var confirmado = _db.Ok(sd.SaiuParaEntregaGrupo(grupo, true, usuario)).Model;
                // Dispatched orders come back in route order; pedido at -23.52 is nearer the store
                // than pronto at -23.53, so it comes first.
                Assert.Equal(new[] { pedido, pronto }.OrderBy(p => Sequencia(p)), confirmado.dispatchedOrders);
                Assert.Equal(("S", "S"), (Status(pedido), Status(pronto)));
            }
            using (var sd = _db.Criador().CriarSmartDeliveryV2Service()) // a new request sees the dispatched route
            {
                // A dispatched order cannot be ungrouped, and both route links remain in place.
                Assert.False(sd.DesagruparPedido(pronto, usuario).GetAwaiter().GetResult().Success);
                Assert.Equal(2, Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM PEDIDOGRUPOENTREGA WHERE CODIGOPEDIDO IN (@p0, @p1)", pedido, pronto)));
                var anexo = sd.AgruparPedidosManual(new[] { Entrega(6114, -23.55) }, usuario, grupo).GetAwaiter().GetResult();
                // A dispatched route also refuses newly created orders.
                Assert.Contains("já saiu para entrega", anexo.ErrorMessage);
            }
        }
    }
}
