/*
 * Tests for the Smart Delivery v2 panel, the legacy configuration readers and the delivery hub
 * data facade, run against the shared database. The constructor runs the POS start-up steps and
 * points the static ServiceProxy callbacks at the test connection and at a fake hub. Those
 * callbacks must be set before any service is created. Helpers insert delivery orders with
 * optional coordinates, move the store location and read back route sequence and delivery status.
 * Parameters and the shared NFC-e row are changed only for the length of a test and written back
 * afterwards, because other tests read them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVONO.Common;
using Consumer.Common.Db;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Services.PedidoOnline;
using Consumer.Services.SmartDeliveryV2;
using Quavodor.Services.PedidoOnline;
using DeliveryIntegration.Domain.Entities;
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Interfaces;
using DeliveryIntegration.Domain.Interfaces.Services;
using DeliveryIntegration.Domain.Models;
using Xunit;

namespace Consumer.Services.Tests
{
    /// <summary>
    /// The Smart Delivery v2 panel beyond grouping (panel, order detail, settings, the background sweep, status
    /// steps, local route order), the legacy fiscal/parameter readers (Config) and the delivery hub data facade.
    /// </summary>
    [Collection(ServicosCollection.Name)]
    public class QuavodorConfigTests
    {
        private readonly ServicosFixture _db;
        /// <summary>
        /// The constructor's hub callback returns this same instance, so whatever a test puts in
        /// Pedidos, PorPedido or Falha is what the hub data service sees. xUnit builds a new class
        /// instance for each test, so each test starts with an empty fake.
        /// </summary>
        private readonly HubFalso _hub = new HubFalso(); // only its data side

        public QuavodorConfigTests(ServicosFixture db)
        {
            _db = db;
            // Initialises the configuration cache and the parameters before any service reads
            // them.
            _db.IniciarComoPdv();
            // These callbacks are static and are reassigned on every construction. So the last
            // test clearing the online-settings callback does not carry over into later tests of
            // this class.
            ServiceProxy.CriarOnlineSettingsCallback = () => new PedidoOnlineSettings { Conexao = _db.ConnectionString, Logger = _db.Log };
            ServiceProxy.CriarDHDataFactoryCallback = (log, conexao) => _hub;
        }


        /// <summary>An open delivery order (type 1) whose address has the given coordinates (null = not geocoded).</summary>
        private int Entrega(int numero, double? lat, string status = "I", DateTime? abertura = null, int? entregador = null)
        {
            // The number makes the customer and origin names unique, e.g. "Cliente Q7501" and
            // "Balcao Q7501", which the panel test matches.
            var cliente = _db.Cliente("Cliente Q" + numero);
            var origem = _db.Inserir("INSERT INTO PEDIDOORIGEM (DESCRICAO, DATAINSERT) VALUES (@p0, CURRENT_TIMESTAMP)", "Balcao Q" + numero);
            // A longitude is written only when a latitude is given. Passing null leaves both
            // coordinates null, giving an order with no geocode.
            var endereco = _db.Inserir("INSERT INTO ENDERECO (CODIGOCONTATO, PRINCIPAL, LAT, LON, LOGRADOURO, NUMERO, DATAINSERT) VALUES (@p0, 1, @p1, @p2, 'Rua Q', @p3, CURRENT_TIMESTAMP)",
                cliente, lat, lat.HasValue ? -46.6 : (double?)null, numero.ToString());
            // VALORENTREGA 5 and VALORTOTALITENS 40 come back as the detail's fee and subtotal.
            // The opening time defaults to now, and the courier stays null unless one is given.
            var pedido = _db.Inserir("INSERT INTO PEDIDOS (NUMERO, DATAABERTURA, NOME, TAG, CODIGOCONTATOCLIENTE, CODIGOPEDIDOORIGEM, CODIGOCOLABORADOR, VALORENTREGA, VALORTOTALITENS) VALUES (@p0, @p1, @p2, 'D', @p3, @p4, @p5, 5, 40)",
                numero, abertura ?? DateTime.Now, "Q " + numero, cliente, origem, entregador);
            // The DELIVERY row carries the status the panel and the sweep read. It is "I" unless
            // the caller passes another one, e.g. "A" or "C".
            _db.Sql("INSERT INTO DELIVERY (CODIGOPEDIDO, CODIGOCONTATO, CODIGOTIPOENTREGA, CODIGOENDERECO, STATUS, NOME, ENDERECO, NUMERO, BAIRRO) VALUES (@p0, @p1, 1, @p2, @p3, @p4, 'Rua Q', @p5, 'Centro')",
                pedido, cliente, endereco, status, "Q " + numero, numero.ToString());
            return pedido;
        }

        /// <summary>
        /// No WHERE clause, so every CONFIG row gets the store coordinates. The panel uses them as
        /// its central point and as the route's starting point.
        /// </summary>
        private void Loja(double lat, double lon) => _db.Sql("UPDATE CONFIG SET LAT = @p0, LON = @p1", lat, lon);
        /// <summary>
        /// Null means the order has no PEDIDOGRUPOENTREGA row, that is, it is not in any route.
        /// </summary>
        private int? Sequencia(int pedido) => _db.Sql("SELECT SEQUENCIA FROM PEDIDOGRUPOENTREGA WHERE CODIGOPEDIDO = @p0", pedido) is object o ? Convert.ToInt32(o) : (int?)null;
        private string Status(int pedido) => _db.Sql("SELECT STATUS FROM DELIVERY WHERE CODIGOPEDIDO = @p0", pedido)?.ToString();

        /// <summary>Writes parameters for the duration of a test and puts their defaults back at the end.</summary>
        private IDisposable Parametros(params (ParametrosEnum P, string Valor)[] valores)
        {
            // Each value is written now. The returned object then writes each parameter's
            // ValorDefault back, not the value it held before the call.
            foreach (var v in valores) _db.Sql("UPDATE CONFIGURACAO SET VALOR = @p0 WHERE PARAMETRO = @p1", v.Valor, v.P.Parametro);
            return new Desfazer(() => { foreach (var v in valores) _db.Sql("UPDATE CONFIGURACAO SET VALOR = @p0 WHERE PARAMETRO = @p1", v.P.ValorDefault, v.P.Parametro); });
        }

        private sealed class Desfazer : IDisposable
        {
            private readonly Action _acao;
            public Desfazer(Action acao) { _acao = acao; }
            /// <summary>
            /// Nested using blocks dispose inner first, so an inner Parametros block restores its
            /// own parameters before the outer block restores its own.
            /// </summary>
            public void Dispose() => _acao();
        }

        [Fact]
        public void Painel_mostra_os_pedidos_ativos_e_o_detalhe_com_itens_e_entregador()
        {
            Loja(-23.5, -46.6);
            var entregador = _db.Inserir("INSERT INTO CONTATOS (NOME, TIPO, FONEPRINCIPAL) VALUES ('Moto Q7501', 'CO', '11977770000')");
            var aberto = Entrega(7501, -23.51, entregador: entregador);
            // Status "C" is a cancelled order, which must not appear on the panel.
            var cancelado = Entrega(7502, -23.52, "C");
            var item = _db.Inserir("INSERT INTO ITENSPEDIDO (CODIGOPEDIDO, NOMEPRODUTO, QUANTIDADE, VALORUNITARIO) VALUES (@p0, 'Pizza Q', 2, 15)", aberto);
            // CODIGOPAI makes this a sub-item of the pizza. The item total is 2 × 15 + 1 × 5 = 35.
            _db.Sql("INSERT INTO ITENSPEDIDO (CODIGOPEDIDO, CODIGOPAI, NOMEPRODUTO, QUANTIDADE, VALORUNITARIO) VALUES (@p0, @p1, 'Borda Q', 1, 5)", aberto, item);
            using (var sd = _db.Criador().CriarSmartDeliveryV2Service())
            {
                var painel = _db.Ok(sd.ListarPedidosPainel()).Model;
                var linha = painel.Single(p => p.orderId == aberto);
                // groupId is null because the order has not been put in any route.
                Assert.Equal(("I", "Cliente Q7501", "Balcao Q7501", -23.51, (int?)null), (linha.orderStatus, linha.orderCustomerName, linha.orderOrigin, linha.lat, linha.groupId));
                Assert.DoesNotContain(painel, p => p.orderId == cancelado);

                // The settings service is built on the panel service's Db, so both work through
                // the same database access.
                var config = new SdConfigurarV2Service(_db.Log, sd.Db);
                var detalhe = _db.Ok(config.ObterPedidoDetalhe(aberto).GetAwaiter().GetResult()).Model;
                // The address joins street, number and district with commas. The courier is shown
                // as name, " - " and phone.
                Assert.Equal(("Rua Q, 7501, Centro", "Moto Q7501 - 11977770000", 5m, 40m), (detalhe.orderAddress, detalhe.orderDeliveryMan, detalhe.orderDeliveryFee, detalhe.orderSubtotalPrice));
                var itens = _db.Ok(config.ObterPedidoDetalheItens(aberto).GetAwaiter().GetResult()).Model;
                Assert.Equal(("Pizza Q", "Borda Q", 35m), (itens.Single().itemName, itens.Single().subItens.Single().itemName, itens.Single().itemTotalPrice));
                // A code with no order gives an unsuccessful response rather than an exception.
                Assert.False(config.ObterPedidoDetalhe(-7501).GetAwaiter().GetResult().Success);
            }
        }

        [Fact]
        public void Configuracoes_do_painel_v2_sao_gravadas_e_lidas_com_rota_e_somente_prontos()
        {
            Loja(-23.5, -46.6);
            // Every parameter starts from a value different from the one saved next, so reading it
            // back proves the save.
            using (Parametros((ParametrosEnum.SdAtivo, "false"), (ParametrosEnum.SdTempoLimiteEmMinutos, "15"), (ParametrosEnum.SdPinSize, "md"),
                (ParametrosEnum.SdRotaProvider, "Local"), (ParametrosEnum.SdAgruparSomenteProntos, "false"), (ParametrosEnum.SdMomentoImpressao, "ImprimirImediato"),
                (ParametrosEnum.SdGrupoSugerirPor, "DistanciaEntrePedidos")))
            using (var sd = _db.Criador().CriarSmartDeliveryV2Service())
            {
                var servico = new SdConfigurarV2Service(_db.Log, sd.Db);
                var novo = new SmartDeliveryV2.Models.SdSettingsResponse
                {
                    Ativo = true, TempoLimiteEmMinutos = 25, PinSize = "lg", GrupoSugerirPor = "OrdemChegada", GrupoQtdPedidosPadrao = 4,
                    RotaProvider = SdRotaProviderOptions.Google, AgruparSomenteProntos = true, MomentoImpressao = "RepresarAteAgrupar"
                };
                // The second argument is the user login recorded with the change.
                _db.Ok(servico.SalvarConfiguracoes(novo, "quav7510").GetAwaiter().GetResult());
                // Parameters are stored as text, so 25 is saved as "25".
                Assert.Equal("25", _db.Sql("SELECT VALOR FROM CONFIGURACAO WHERE PARAMETRO = 'SdTempoLimiteEmMinutos'"));

                var lido = _db.Ok(servico.ObterConfiguracoes()).Model;
                Assert.Equal((true, 25, "lg", "OrdemChegada", 4), (lido.Ativo, lido.TempoLimiteEmMinutos, lido.PinSize, lido.GrupoSugerirPor, lido.GrupoQtdPedidosPadrao));
                Assert.Equal(("Google", true, "RepresarAteAgrupar"), (lido.RotaProvider, lido.AgruparSomenteProntos, lido.MomentoImpressao));
                // PontoCentral is not part of the saved settings; it comes from the CONFIG
                // coordinates written by Loja.
                Assert.Equal((-23.5, -46.6), (lido.PontoCentral.lat, lido.PontoCentral.lng));

                // A setting without a value (null pin size) fails the save.
                Assert.False(servico.SalvarConfiguracoes(new SmartDeliveryV2.Models.SdSettingsResponse { PinSize = null }, "quav7510").GetAwaiter().GetResult().Success);
            }
        }

        [Fact]
        public void Varredura_agrupa_cada_pedido_expirado_em_rota_propria_e_com_somente_prontos_nao_agrupa()
        {
            Loja(-23.5, -46.6);
            var antigo = new DateTime(1995, 1, 1);
            // "expirado" is not ready ("I") and "pronto" is ready ("A"); both share a fixed
            // opening time far in the past. "recente" opens now.
            var expirado = Entrega(7521, -23.51, "I", antigo);
            var pronto = Entrega(7522, -23.52, "A", antigo);
            var recente = Entrega(7523, -23.53, "I", DateTime.Now);
            // 20 × 365 × 24 × 60 = 10,512,000 minutes. The old openings lie beyond that limit and
            // the order opened now does not, so only the two old orders count as expired.
            using (Parametros((ParametrosEnum.SdTempoLimiteEmMinutos, (20 * 365 * 24 * 60).ToString())))
            {
                using (Parametros((ParametrosEnum.SdAgruparSomenteProntos, "true")))
                using (var sd = _db.Criador().CriarSmartDeliveryV2Service())
                {
                    // With only-ready grouping switched on, the sweep puts neither old order in a
                    // route, the ready one included.
                    _db.Ok(sd.AgruparPedidosExpirados().GetAwaiter().GetResult());
                    Assert.Equal(new int?[] { null, null }, new[] { Sequencia(expirado), Sequencia(pronto) });
                    // Only ready orders may be put in a route.
                    Assert.Contains("ainda não está Pronto", sd.AgruparPedidosManual(new[] { recente }, _db.Usuario("quav7520"), null).GetAwaiter().GetResult().ErrorMessage);
                }
                // The inner using has restored SdAgruparSomenteProntos to its default. A new
                // service is created so the sweep reads the restored value.
                using (var sd = _db.Criador().CriarSmartDeliveryV2Service())
                {
                    _db.Ok(sd.AgruparPedidosExpirados().GetAwaiter().GetResult());
                    var grupos = new[] { expirado, pronto }.Select(p => Convert.ToInt32(_db.Sql("SELECT CODIGOGRUPOENTREGA FROM PEDIDOGRUPOENTREGA WHERE CODIGOPEDIDO = @p0", p))).ToList();
                    // Each expired order gets a route of its own.
                    Assert.NotEqual(grupos[0], grupos[1]);
                    Assert.Null(_db.Sql("SELECT CODIGOUSUARIO FROM GRUPOENTREGA WHERE CODIGO = @p0", grupos[0]) as int?); // no user: the sweep
                    // The unready order moved from "I" to "P"; the ready one stayed "A".
                    Assert.Equal(("P", "A"), (Status(expirado), Status(pronto)));
                    // The recent order is within the limit, so the sweep leaves it alone.
                    Assert.Null(Sequencia(recente));
                }
            }
        }

        [Fact]
        public void Status_avanca_passo_a_passo_e_saida_de_pedido_em_rota_despacha_a_rota()
        {
            Loja(-23.5, -46.6);
            var entregador = _db.Inserir("INSERT INTO CONTATOS (NOME, TIPO, FONEPRINCIPAL) VALUES ('Joao Q7531', 'CO', '11966660000')");
            // Only order a has a courier, and that courier is the one the route later reports.
            var a = Entrega(7531, -23.51, entregador: entregador);
            var b = Entrega(7532, -23.52);
            var avulso = Entrega(7533, -23.53);
            var usuario = _db.Usuario("quav7530");
            int grupo;
            using (var sd = _db.Criador().CriarSmartDeliveryV2Service())
            {
                // Jumping from "I" straight to "A" is accepted.
                _db.Ok(sd.AlterarStatusPedido(avulso, "A", usuario)); // a step may be skipped forward
                Assert.Equal("A", Status(avulso));

                // A null group code makes a new route; the call returns that route's code.
                grupo = _db.Ok(sd.AgruparPedidosManual(new[] { a, b }, usuario, null).GetAwaiter().GetResult()).Model;
                var rota = _db.Ok(sd.ListarGrupos().GetAwaiter().GetResult()).Model.Single(g => g.groupId == grupo);
                Assert.Equal(("Joao Q7531", "11966660000", "P"), (rota.groupDeliveryManName, rota.groupDeliveryManPhone, rota.groupStatus));
                // While its orders are still before "A", the route is among those with items to
                // print.
                Assert.Contains(_db.Ok(sd.ListarGruposComPedidosComItemParaImpressao().GetAwaiter().GetResult()).Model, g => g.groupId == grupo);

                _db.Ok(sd.AlterarStatusPedido(a, "A", usuario));
                _db.Ok(sd.AlterarStatusPedido(b, "A", usuario));
            }
            // Each screen request gets its own service, as the panel does.
            using (var sd = _db.Criador().CriarSmartDeliveryV2Service())
            {
                // Once both orders are "A", the same route no longer appears in the print list.
                Assert.DoesNotContain(_db.Ok(sd.ListarGruposComPedidosComItemParaImpressao().GetAwaiter().GetResult()).Model, g => g.groupId == grupo);

                // One order of the route leaving takes the whole route out.
                _db.Ok(sd.AlterarStatusPedido(a, "S", usuario));
                // b leaves together with a because they share a route. The order outside the route
                // keeps its "A".
                Assert.Equal(("S", "S", "A"), (Status(a), Status(b), Status(avulso)));
            }
        }

        [Fact]
        public void Ordem_local_da_rota_sem_loja_geocodificada_mantem_a_entrada_e_sem_coordenada_vai_ao_fim()
        {
            var usuario = _db.Usuario("quav7540");
            // Seen from -23.5, "perto" is nearest, "longe" is farthest, and "semGeo" has no
            // coordinates.
            var longe = Entrega(7541, -23.60);
            var semGeo = Entrega(7542, null);
            var perto = Entrega(7543, -23.51);
            // Google chosen but no key: the local order is used.
            using (Parametros((ParametrosEnum.SdRotaProvider, "Google"), (ParametrosEnum.ChaveLocalGoogleMapsApi, "")))
            {
                // With the store at (0, 0), the route keeps the orders in the order they were
                // passed in: 1, 2, 3.
                Loja(0, 0);
                using (var sd = _db.Criador().CriarSmartDeliveryV2Service())
                    _db.Ok(sd.AgruparPedidosManual(new[] { longe, semGeo, perto }, usuario, null).GetAwaiter().GetResult());
                Assert.Equal(new int?[] { 1, 2, 3 }, new[] { Sequencia(longe), Sequencia(semGeo), Sequencia(perto) });

                // Adding "outro" to the existing route re-sorts the whole route by distance from
                // -23.5. The order becomes perto (-23.51), outro (-23.55), longe (-23.60), and
                // then semGeo last for lack of coordinates.
                Loja(-23.5, -46.6);
                var outro = Entrega(7544, -23.55);
                var grupo = Convert.ToInt32(_db.Sql("SELECT CODIGOGRUPOENTREGA FROM PEDIDOGRUPOENTREGA WHERE CODIGOPEDIDO = @p0", longe));
                using (var sd = _db.Criador().CriarSmartDeliveryV2Service())
                {
                    _db.Ok(sd.AgruparPedidosManual(new[] { outro }, usuario, grupo).GetAwaiter().GetResult());
                    Assert.Equal(new int?[] { 1, 2, 3, 4 }, new[] { Sequencia(perto), Sequencia(outro), Sequencia(longe), Sequencia(semGeo) });
                    // The local ordering produces no route polyline.
                    Assert.Null(_db.Ok(sd.ListarGrupos().GetAwaiter().GetResult()).Model.Single(g => g.groupId == grupo).routePolyline);
                }
            }
        }

        [Fact]
        public void Leitor_fiscal_legado_da_nfce_gorjeta_e_icms_desonerado()
        {
            // The single NFC-e row is shared: the columns touched here are put back afterwards.
            var colunas = new[] { "UTILIZANFCE", "FORMACALCICMSDESON", "HABILITAITEMGORJETA", "PRODUTOGORJETA", "PRODUTOGORJETAEXCEDENTE", "LIMITEPERCENTUALGORJETA" };
            // The values are read from the first row by CODIGO, but the finally block writes them
            // back to every row, since its UPDATE has no WHERE.
            var antes = colunas.Select(c => _db.Sql($"SELECT FIRST 1 {c} FROM CONFIGNFCE ORDER BY CODIGO")).ToList();
            try
            {
                // PRODUTOGORJETAEXCEDENTE NULL must come back as a null code, not as zero.
                _db.Sql("UPDATE CONFIGNFCE SET UTILIZANFCE = 1, FORMACALCICMSDESON = 'Q7550', HABILITAITEMGORJETA = 1, PRODUTOGORJETA = 7550, PRODUTOGORJETAEXCEDENTE = NULL, LIMITEPERCENTUALGORJETA = 12");
                var servico = _db.Criador().CriarConfigNFCeService();
                Assert.True(servico.ObterConfigNFCe().Ativo);
                Assert.Equal("Q7550", servico.ObterConfigNF().FormaCalcIcmsDeson);
                var gorjeta = servico.ObterConfigGorjeta();
                Assert.Equal((true, true, (int?)7550, (int?)null, 12), (gorjeta.Ativo, gorjeta.HabilitaItemGorjeta, gorjeta.CodigoProdutoGorjeta, gorjeta.CodigoProdutoGorjetaExcedente, gorjeta.LimitePercentualGorjeta));
            }
            finally
            {
                for (var i = 0; i < colunas.Length; i++)
                    _db.Sql($"UPDATE CONFIGNFCE SET {colunas[i]} = @p0", antes[i]);
            }
        }

        [Fact]
        public void Parametros_legados_do_app_entregador_e_do_iva_e_valor_invalido_falha_a_leitura()
        {
            // Known starting values for the parameters this test saves and reads.
            using (Parametros((ParametrosEnum.AppEntregadorAtivo, "false"), (ParametrosEnum.AppEntregadorImprimirQRcode, "false"), (ParametrosEnum.AppEntregadorRestaurantId, ""),
                (ParametrosEnum.IvaHabilitado, "false"), (ParametrosEnum.IvaPercentual, "10")))
            {
                var servico = _db.Criador().CriarConfiguracaoService();
                _db.Ok(servico.Salvar(ParametrosEnum.AppEntregadorAtivo, true));
                _db.Ok(servico.Salvar(ParametrosEnum.AppEntregadorRestaurantId, "rest-7560"));
                _db.Ok(servico.Salvar(ParametrosEnum.IvaHabilitado, true));
                // The integer 21 is stored as text and is read back below as the decimal 21.
                _db.Ok(servico.Salvar(ParametrosEnum.IvaPercentual, 21));
                Assert.Equal("rest-7560", _db.Sql("SELECT VALOR FROM CONFIGURACAO WHERE PARAMETRO = 'AppEntregadorRestaurantId'"));

                var app = _db.Ok(servico.ObterConfiguracoesAppEntregador()).Model;
                // ImprimirQRCode keeps the "false" written by Parametros, since this test never
                // saves it.
                Assert.Equal((true, false, "rest-7560"), (app.Ativo, app.ImprimirQRCode, app.RestaurantId));
                var iva = _db.Ok(servico.ObterConfiguracoesIva()).Model;
                Assert.Equal((true, 21m), (iva.Ativo, iva.Percentual));
                Assert.True(_db.Ok(servico.RetornarConfiguracao<bool>(ParametrosEnum.AppEntregadorAtivo)).Model);

                // One value that does not convert fails the whole courier app reading.
                _db.Sql("UPDATE CONFIGURACAO SET VALOR = 'talvez' WHERE PARAMETRO = 'AppEntregadorImprimirQRcode'");
                // "talvez" does not convert to bool, so the whole courier-app reading fails, not
                // just that one field.
                var falha = servico.ObterConfiguracoesAppEntregador();
                Assert.False(falha.Success);
                Assert.Equal("Não foi possível obter as configurações do Consumer Entregador", falha.ErrorMessage);
                // Reading the single parameter fails for the same value.
                Assert.False(servico.RetornarConfiguracao<bool>(ParametrosEnum.AppEntregadorImprimirQRcode).Success);
            }
        }

        /// <summary>
        /// The cast to ServiceUnit reaches its SrvCreator. The result is null when no
        /// online-settings callback is set, as the last test checks.
        /// </summary>
        private DeliveryHubDataService DadosHub() => ((ServiceUnit)_db.Fabrica().CriarIntegracaoPedidoService(null)).SrvCreator.CriarDeliveryHubDataService();

        [Fact]
        public void Dados_do_hub_identificam_o_pedido_integrado_e_o_provedor_e_resolvem_a_pendencia()
        {
            // The hub record is keyed by integration id 7570. PorPedido maps the local order code
            // 57570 to it.
            _hub.Pedidos[7570] = new OrderIntegration { ID = 7570, ORIGINALID = "orig-7570", DISPLAYID = "7570", MERCHANTID = "loja-75", ISSHIPPABLE = true,
                DELIVERYHUBPROVIDER = new DELIVERYHUBPROVIDER { NAME = "iFood", DOCUMENTNUMBER = "12345678000190" } };
            _hub.PorPedido[57570] = 7570;
            var dados = DadosHub();

            // Lookup by local order code goes through PorPedido; lookup by integration id reads
            // Pedidos directly.
            Assert.Equal("orig-7570", _db.Ok(dados.BuscarOrderIntegrationPorPedido(57570)).Model.ORIGINALID);
            Assert.Equal(7570, _db.Ok(dados.BuscarOrderIntegration(7570)).Model.ID);
            var provedor = _db.Ok(dados.RetornaProvider(57570)).Model;
            // Cancelado is false and PermiteEntrega mirrors ISSHIPPABLE. The remaining fields copy
            // the provider and order fields set above.
            Assert.Equal(("iFood", "12345678000190", "loja-75", "orig-7570", "7570", false, true),
                (provedor.Provider, provedor.CNPJ, provedor.MerchantId, provedor.OriginalId, provedor.DisplayId, provedor.Cancelado, provedor.PermiteEntrega));

            // Resolving the pending order removes it from the fake's Pedidos.
            _db.Ok(dados.ResolverPedido(7570));
            Assert.False(_hub.Pedidos.ContainsKey(7570));
        }

        [Fact]
        public void Dados_do_hub_sem_registro_ou_com_falha_respondem_com_erro_e_sem_configuracao_nao_ha_servico()
        {
            var dados = DadosHub();
            // -7580 is in neither dictionary of the fake, so each call below fails with its own
            // message.
            Assert.Equal("Não foi possível encontrar o pedido integrado.", dados.BuscarOrderIntegrationPorPedido(-7580).ErrorMessage);
            Assert.Equal("Não foi possível encontrar o pedido integrado.", dados.BuscarOrderIntegrationPorPedidoWithIncludes(-7580).ErrorMessage);
            Assert.Equal("Não foi possível encontrar a entrega integrada do pedido.", dados.SelectEntregaPorPedido(-7580).ErrorMessage);
            Assert.Equal("Não foi possível alterar o status do pedido.", dados.ResolverPedido(-7580).ErrorMessage);
            var semIntegracao = dados.RetornaProvider(-7580); // not integrated: no provider, no failure
            Assert.True(semIntegracao.Success && semIntegracao.Model == null);

            // A provider not loaded with the order and a failing hub both come back as failures.
            _hub.Pedidos[7581] = new OrderIntegration { ID = 7581 };
            _hub.PorPedido[57581] = 7581;
            // The order's DELIVERYHUBPROVIDER is not set, so the provider reading fails instead of
            // returning null.
            Assert.False(dados.RetornaProvider(57581).Success);
            // From here the fake throws on its calls, and the data service reports unsuccessful
            // responses instead of letting the exception escape.
            _hub.Falha = new InvalidOperationException("hub fora");
            Assert.False(dados.BuscarOrderIntegration(7581).Success);
            Assert.False(dados.RevisarFaultItem(57581, 1).Success);

            // Without online settings no hub data service is created at all.
            ServiceProxy.CriarOnlineSettingsCallback = null;
            Assert.Null(DadosHub());
        }
    }
}
