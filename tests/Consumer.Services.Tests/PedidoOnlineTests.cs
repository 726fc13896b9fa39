/*
 * Exercises online order intake end to end against a real database, with the delivery hub replaced
 * by the in-memory HubFalso defined below. Each test seeds products through SQL and queues a hub
 * entry with NaFila, whose JSON payload and hub record share one id. It then drives
 * PedidoOnlineService or the integration service and checks two things: the rows written to
 * PEDIDOS, ITENSPEDIDO, DELIVERY and CONTATOS, and the calls HubFalso recorded. Tests steer
 * failures by setting Confirmacao, StatusResultado, CancelamentoAceito or Falha on the hub before
 * the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Pedidos.IntegracaoPedidoModels;
using Consumer.Services.PedidoOnline;
using Consumer.Services.PedidoOnline.Extensions;
using Consumer.Services.PedidoOnline.Modelos;
using DeliveryIntegration.Domain.Entities;
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Interfaces.Services;
using DeliveryIntegration.Domain.Interfaces.Services.IntegrationOrder;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Domain.Models.CustomApi;
using DeliveryIntegration.Domain.Models.OpenDelivery;
using DeliveryIntegration.Domain.Models.Reviews;
using DeliveryIntegration.Service;
using DeliveryIntegration.Service.Ifood.Interfaces;
using Newtonsoft.Json;
using Xunit;

namespace Consumer.Services.Tests
{
    /// <summary>
    /// Online orders (PedidoOnlineService, DeliveryHubService, BlocoDH and the providers), built by the
    /// ServiceCreator of a ServiceFactory service as the POS builds them. The delivery hub is an outside
    /// system that the host hands in through ServiceProxy; here it is played by HubFalso, which keeps
    /// the hub's queue entries and records what the POS sends it.
    /// </summary>
    [Collection(ServicosCollection.Name)]
    public partial class PedidoOnlineTests
    {
        /// <summary>
        /// Shared database fixture from the collection; it supplies the connection string, the log
        /// and the SQL helpers used by every test.
        /// </summary>
        private readonly ServicosFixture _db;
        /// <summary>
        /// A new hub per test instance, so the recorded lists start empty in each test and
        /// assertions such as Single() count only that test's calls.
        /// </summary>
        private readonly HubFalso _hub = new HubFalso();

        /// <summary>
        /// xUnit builds a new instance for each test, so this constructor reruns the PDV setup and
        /// rebinds the static ServiceProxy callbacks to this test's own hub.
        /// </summary>
        public PedidoOnlineTests(ServicosFixture db)
        {
            _db = db;
            // Runs before the callbacks are set, so the fixture is in its PDV state before any
            // service is created.
            _db.IniciarComoPdv();
            // The settings carry the user 5500 and machine "MAQ-5500" that later appear in the
            // hub's confirmation record, for example (5501, code, 5500, "MAQ-5500").
            ServiceProxy.CriarOnlineSettingsCallback = () => new PedidoOnlineSettings
            {
                Conexao = _db.ConnectionString, CodigoUsuario = 5500, ObterIdentificadorCompletoMaquina = "MAQ-5500", Logger = _db.Log
            };
            // Both factory callbacks ignore their arguments and return the same HubFalso, so
            // service and data calls land in one set of recorded lists. The callbacks are static;
            // the Collection attribute keeps these tests from running in parallel and overwriting
            // each other's hub.
            ServiceProxy.CriarDHServiceFactoryCallback = (log, conexao, param) => _hub;
            ServiceProxy.CriarDHDataFactoryCallback = (log, conexao) => _hub;
        }

        /// <summary>
        /// Builds a fresh integration service from the fixture's factory each call; the cast to
        /// ServiceUnit exposes SrvCreator, and SolicitarEntregaDeliveryAsync casts it to the
        /// integration interface instead.
        /// </summary>
        private ServiceUnit Integracao() => (ServiceUnit)_db.Fabrica().CriarIntegracaoPedidoService(null);

        private PedidoOnlineService Servico()
        {
            // A new PedidoOnlineService per call, so no state carries over between AtenderPedido
            // calls except what is in the database and the hub.
            var servico = Integracao().SrvCreator.CriarPedidoOnlineService();
            // A null Bloco means construction failed; the fixture log is shown as the assertion
            // message to say why.
            Assert.True(servico?.Bloco != null, _db.Log.ToString());
            return servico;
        }

        /// <summary>
        /// Inserts a unit, a category label, a product and its detail row, and returns the detail
        /// code. Items refer to that code through LocalId, and ITENSPEDIDO.CODIGOPRODUTODETALHE is
        /// matched against it. Each call inserts its own unit and label rows.
        /// </summary>
        private int Produto(string nome, decimal preco)
        {
            var unidade = _db.Inserir("INSERT INTO UNIDADECOMERCIALIZACAO (SIGLA, DESCRICAO) VALUES ('un', 'Unidade')");
            var etiqueta = _db.Inserir("INSERT INTO ETIQUETAS (DESCRICAO, TIPO, ORDEM) VALUES (@p0, 'P', 0)", "Categoria " + nome);
            var produto = _db.Inserir("INSERT INTO PRODUTOS (NOME, PRECOVENDA, CODIGOPRODUTOTIPO, ISENTOTAXASERVICO, PERSONALIZAVEL, CODIGOUNIDADECOMERCIAL, CODIGOETIQUETA, ESTOQUEMINIMO, ESTOQUEATUAL, UTILIZANFCE, USACONFIGICMS) VALUES (@p0, @p1, 1, 'S', 0, @p2, @p3, 0, 0, 0, 0)", nome, preco, unidade, etiqueta);
            return _db.Inserir("INSERT INTO PRODUTODETALHE (CODIGOPRODUTO, PRECOVENDA, PRECOCUSTO, ESTOQUECONTROLADO, ESTOQUEATUAL, DATAINSERT) VALUES (@p0, @p1, 1, 0, 0, CURRENT_TIMESTAMP)", produto, preco);
        }

        /// <summary>An iFood delivery order as the hub hands it on, queued under the given entry id.</summary>
        private PedidoOnlineDto NaFila(int id, string cliente, params Item[] itens)
        {
            // Origin 4 matches the PROVIDERORIGIN of the hub entry below and the ORIGEM '4'
            // checked in CLIENTEINTEGRACAO; the customer ExternalId "cli-<id>" is what that table
            // must store.
            var pedido = new PedidoModel
            {
                Origin = 4, ExternalId = "ext-" + id, OrderType = OrderType.DELIVERY,
                Customer = new DeliveryIntegration.Domain.Models.Customer { ExternalId = "cli-" + id, Name = cliente, Phone = "41999885500" },
                DeliveryDetails = new DeliveryIntegration.Domain.Models.Delivery
                {
                    Observations = "Portao azul",
                    DeliveryAddress = new DeliveryAddress { StreetName = "Rua das Flores", StreetNumber = "55", Neighborhood = "Centro", City = "Curitiba", State = "PR", PostalCode = "80.000-550", Coordinates = new Coordinates { Latitude = -25.4m, Longitude = -49.2m } }
                },
                Total = new Total { DeliveryFee = 7.5m },
                Items = itens.ToList()
            };
            // Registers the hub-side queue entry under the same id as the DTO. Without it, lookups
            // through SelectWithIncludes return null. ISSHIPPABLE starts true, and one test later
            // flips it to false.
            _hub.Pedidos[id] = new OrderIntegration { ID = id, PROVIDERORIGIN = 4, ISSHIPPABLE = true };
            // CodigoPedido carries the hub entry id as text, and the order itself travels only as
            // serialized JSON, as the service receives it.
            return new PedidoOnlineDto { CodigoPedido = id.ToString(), OrigemPedido = OrigemPedidoOnline.DeliveryHub, Json = JsonConvert.SerializeObject(pedido) };
        }

        /// <summary>
        /// Every item built here is a plain ITEM bound to a local product detail; the invalid-item
        /// test builds its Item by hand without LocalId.
        /// </summary>
        private static Item Item(int detalhe, decimal quantidade, decimal preco, string obs = null) =>
            new Item { LocalId = detalhe, ItemTypeForConsumer = ItemTypeForConsumer.ITEM, Quantity = quantidade, UnitPrice = preco, Observations = obs };

        /// <summary>
        /// Reads a scalar count from the fixture and converts it, since the database may return a
        /// non-int numeric type.
        /// </summary>
        private int Contar(string sql, params object[] valores) => Convert.ToInt32(_db.Sql(sql, valores));

        [Fact]
        public async Task Atender_pedido_do_hub_cria_cliente_pedido_itens_e_entrega_e_confirma_no_hub()
        {
            var pizza = Produto("Pizza 5501", 40m);
            var dto = NaFila(5501, "Cliente 5501", Item(pizza, 2, 40m, "sem cebola"));

            // autoImprimirCozinha is true here, yet AbrirPedido is still expected false when every
            // item resolves.
            var r = _db.Ok(await Servico().AtenderPedido(dto, null, 5500, autoImprimirCozinha: true));

            var codigo = r.Model.CodigoPedidoIntegrado;
            Assert.True(codigo > 0, string.Join("; ", r.ErrorMessages));
            Assert.Empty(r.ErrorMessages);
            Assert.True(r.Model.Entregar);
            Assert.False(r.Model.AbrirPedido, r.Message);
            // Exactly one confirmation reaches the hub, carrying the hub id, the new local order
            // code, user 5500 and the configured machine name.
            Assert.Equal((5501, (int?)codigo, 5500, "MAQ-5500"), _hub.Confirmados.Single());

            // Two pizzas at 40 make 80, plus the 7.5 delivery fee from the JSON Total, so the
            // expected VALORTOTAL is 87.50 and VALORENTREGA is 7.50.
            Assert.Equal("7.50|87.50", _db.Sql("SELECT CAST(VALORENTREGA AS NUMERIC(9,2)) || '|' || CAST(VALORTOTAL AS NUMERIC(9,2)) FROM PEDIDOS WHERE CODIGO = @p0", codigo));
            Assert.Equal("D", _db.Sql("SELECT TRIM(TAG) FROM PEDIDOS WHERE CODIGO = @p0", codigo));
            // SUM over the product detail allows the quantity 2 to be stored as one row or split
            // across rows.
            Assert.Equal(2m, Convert.ToDecimal(_db.Sql("SELECT SUM(QUANTIDADE) FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0 AND CODIGOPRODUTODETALHE = @p1", codigo, pizza)));
            Assert.Equal("sem cebola", _db.Sql("SELECT MAX(DETALHES) FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0", codigo));
            // The postal code "80.000-550" is expected stored as digits only, "80000550"; FRETE
            // takes the JSON DeliveryFee and OBSERVACAO the delivery Observations.
            Assert.Equal("Rua das Flores|55|80000550|7.5|Portao azul",
                _db.Sql("SELECT ENDERECO || '|' || NUMERO || '|' || CEP || '|' || CAST(FRETE AS NUMERIC(9,1)) || '|' || OBSERVACAO FROM DELIVERY WHERE CODIGOPEDIDO = @p0", codigo));
            var contato = Convert.ToInt32(_db.Sql("SELECT CODIGOCONTATO FROM DELIVERY WHERE CODIGOPEDIDO = @p0", codigo));
            Assert.Equal("Cliente 5501", _db.Sql("SELECT NOME FROM CONTATOS WHERE CODIGO = @p0", contato));
            // The customer is linked to its platform id "cli-5501" with origin '4', and one
            // address row is marked principal.
            Assert.Equal(1, Contar("SELECT COUNT(*) FROM CLIENTEINTEGRACAO WHERE CODIGOCONTATO = @p0 AND CODIGOINTEGRACAO = 'cli-5501' AND ORIGEM = '4'", contato));
            Assert.Equal(1, Contar("SELECT COUNT(*) FROM ENDERECO WHERE CODIGOCONTATO = @p0 AND PRINCIPAL = 1 AND LOGRADOURO = 'Rua das Flores'", contato));
        }

        [Fact]
        public async Task Confirmacao_recusada_pelo_hub_desfaz_o_pedido_local_e_entradas_ja_atendidas_param()
        {
            var pizza = Produto("Pizza 5510", 30m);
            // Counts only non-deleted orders, so an undone order, which may keep its row with
            // DATADELETE set, does not count as created.
            int Ativos() => Contar("SELECT COUNT(*) FROM PEDIDOS WHERE DATADELETE IS NULL");
            var ativos = Ativos();

            // Accepted outside the POS: the local order is undone and the operator asked; with the flag it is concluded locally only.
            _hub.Confirmacao = StatusChangeResult.Falha(409, "ALREADY", "ja aceito", aceitaIntegracao: true);
            var dto = NaFila(5510, "Cliente 5510", Item(pizza, 1, 30m));
            var r = await Servico().AtenderPedido(dto, null, 5500, false);
            Assert.True(r.Model.PedidoJaAceitoExternamente);
            Assert.Equal(ativos, Ativos());
            // Desfeitos stores (localOrderId, orderIntegrationId), so Item2 is the hub entry id
            // 5510.
            Assert.Equal(5510, _hub.Desfeitos.Single().Item2);

            // The same DTO is resubmitted; the hub entry is still present because nothing resolved
            // it.
            var denovo = _db.Ok(await Servico().AtenderPedido(dto, null, 5500, false, integrarMesmoSeJaAceito: true));
            // With the flag, the local-only confirmation is recorded as (hub id, local code), and
            // ConfirmarPedido is not called again, so Confirmados stays at the one entry from the
            // first attempt.
            Assert.Equal((5510, denovo.Model.CodigoPedidoIntegrado), _hub.ConfirmadosLocal.Single());
            Assert.Single(_hub.Confirmados);
            Assert.Equal(ativos + 1, Ativos());

            // A technical failure undoes the order too and says so.
            _hub.Confirmacao = StatusChangeResult.Falha(500, null, "erro");
            r = await Servico().AtenderPedido(NaFila(5511, "Cliente 5511", Item(pizza, 1, 30m)), null, 5500, false);
            Assert.Contains("Possivelmente o pedido já foi atendido", r.ErrorMessages.Single());
            // The count is unchanged from after the retry: the 5511 order was undone.
            Assert.Equal(ativos + 1, Ativos());

            // Entries already integrated or deleted by the platform create nothing and ask nothing.
            var integrado = NaFila(5512, "Cliente 5512", Item(pizza, 1, 30m));
            // The entry is altered after NaFila registered it, so the DTO is unchanged and only
            // the hub-side record marks it as integrated.
            _hub.Pedidos[5512].ISINTEGRATED = true;
            var apagado = NaFila(5513, "Cliente 5513", Item(pizza, 1, 30m));
            _hub.Pedidos[5513].DELETEDAT = DateTime.Now;
            Assert.NotEmpty((await Servico().AtenderPedido(integrado, null, 5500, false)).ErrorMessages);
            Assert.NotEmpty((await Servico().AtenderPedido(apagado, null, 5500, false)).ErrorMessages);
            // Two confirmations exist, for 5510's first attempt and for 5511; neither ISINTEGRATED
            // nor DELETEDAT entries added one.
            Assert.Equal(2, _hub.Confirmados.Count);
            Assert.Equal(ativos + 1, Ativos());
        }

        [Fact]
        public async Task Item_sem_codigo_local_fica_como_invalido_e_o_pedido_abre_para_o_operador()
        {
            var pizza = Produto("Pizza 5520", 25m);
            // The second item has no LocalId, so the service cannot map it to a product detail;
            // its Name is how the test finds it among the invalid items.
            var dto = NaFila(5520, "Cliente 5520", Item(pizza, 1, 25m), new Item { Name = "Refri sem cadastro", Quantity = 1, UnitPrice = 6m });

            var r = _db.Ok(await Servico().AtenderPedido(dto, null, 5500, autoImprimirCozinha: true));

            // One unmapped item is enough to open the order for the operator, even with kitchen
            // auto-printing requested.
            Assert.True(r.Model.AbrirPedido);
            Assert.Equal("Refri sem cadastro", r.Model.ItensInvalidosDeliveryHub.Single().Name);
            // Only the mapped pizza becomes an active ITENSPEDIDO row.
            Assert.Equal(1, Contar("SELECT COUNT(*) FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0 AND DATADELETE IS NULL", r.Model.CodigoPedidoIntegrado));
        }

        [Fact]
        public async Task Mudanca_de_status_da_entrega_e_enviada_ao_hub()
        {
            var pizza = Produto("Pizza 5530", 20m);
            var codigo = _db.Ok(await Servico().AtenderPedido(NaFila(5530, "Cliente 5530", Item(pizza, 1, 20m)), null, 5500, true)).Model.CodigoPedidoIntegrado;
            // PorPedido maps local order code to hub id; HubFalso uses it to answer every
            // SelectPorPedido lookup.
            _hub.PorPedido[codigo] = 5530;

            // Each status is written straight to DELIVERY, and the service then reads it and
            // forwards the matching hub status: 'S' is expected as OUT_FOR_DELIVERY and 'F' as
            // DELIVERED.
            _db.Sql("UPDATE DELIVERY SET STATUS = 'S' WHERE CODIGOPEDIDO = @p0", codigo);
            _db.Ok(await Servico().NotificarMudancaStatusDeliveryAsync(codigo));
            _db.Sql("UPDATE DELIVERY SET STATUS = 'F' WHERE CODIGOPEDIDO = @p0", codigo);
            _db.Ok(await Servico().NotificarMudancaStatusDeliveryAsync(codigo));
            Assert.Equal(new[] { (OrderStatus.OUT_FOR_DELIVERY, 5530), (OrderStatus.DELIVERED, 5530) }, _hub.Status);

            // The platform's own logistics: no "out for delivery" goes out; a refusal is reported; a permanent one too.
            _hub.Pedidos[5530].ISSHIPPABLE = false;
            _db.Sql("UPDATE DELIVERY SET STATUS = 'S' WHERE CODIGOPEDIDO = @p0", codigo);
            Assert.True((await Servico().NotificarMudancaStatusDeliveryAsync(codigo)).Success);
            Assert.Equal(2, _hub.Status.Count);

            _db.Sql("UPDATE DELIVERY SET STATUS = 'A' WHERE CODIGOPEDIDO = @p0", codigo);
            // A failing StatusResultado is not appended to Status by HubFalso, so only the Success
            // flag and Message show the outcome.
            _hub.StatusResultado = StatusChangeResult.Falha(503, null, "fora do ar");
            Assert.False((await Servico().NotificarMudancaStatusDeliveryAsync(codigo)).Success);
            _hub.StatusResultado = StatusChangeResult.Falha(400, "INVALID", "status invalido", erroPermanente: true);
            var permanente = await Servico().NotificarMudancaStatusDeliveryAsync(codigo);
            Assert.False(permanente.Success);
            Assert.Contains("status invalido", permanente.Message);
            // 999999 has no PorPedido mapping, so the hub lookup returns null and the notification
            // must fail.
            Assert.False((await Servico().NotificarMudancaStatusDeliveryAsync(999999)).Success);
        }

        [Fact]
        public async Task Entrega_solicitada_ao_ifood_leva_cliente_endereco_e_itens_do_pedido()
        {
            var pizza = Produto("Pizza 5540", 50m);
            var codigo = _db.Ok(await Servico().AtenderPedido(NaFila(5540, "Cliente 5540", Item(pizza, 1, 50m)), null, 5500, true)).Model.CodigoPedidoIntegrado;
            // Every courier request below receives this same return object unless Falha is set.
            _hub.Entrega = new RetornoSolicitacaoDeliveryModel { ExternalOrderId = "ENT-5540", UrlRastreio = "http://rastreio/5540" };
            var servico = (Consumer.ServiceAbstractions.Services.Pedidos.IIntegracaoPedidoService)Integracao();
            // The payment fields feed both the sent order and the log: metodo and bandeira become
            // "CREDIT VISA", and valor becomes ValorSobDemanda 9.
            var forma = new FormaPagamentoEntrega { metodo = "CREDIT", bandeira = "VISA", valor = 9 };

            // An order that came through the hub only names itself; the hub knows the rest.
            var r = _db.Ok(await servico.SolicitarEntregaDeliveryAsync(OrderOriginProvider.iFood, null, codigo, 5500, "COT-1", forma));
            Assert.Equal("ENT-5540", r.Model.ExternalOrderId);
            Assert.Equal((OrderOriginProvider.iFood, codigo, 5500, (OpenDeliveryOriginProvider?)null), _hub.Entregadores.Single());
            Assert.Empty(_hub.Entregas);

            // Any other order (here a phone order) is sent in full: customer, address, apportioned items, payment and the log.
            _db.Sql("UPDATE PEDIDOS SET CODIGOPEDIDOORIGEM = 1 WHERE CODIGO = @p0", codigo);
            _db.Ok(await servico.SolicitarEntregaDeliveryAsync(OrderOriginProvider.iFood, null, codigo, 5500, "COT-2", forma));
            var (pedido, log) = _hub.Entregas.Single();
            Assert.Equal(codigo, pedido.codigoPedido);
            // The stored phone "41999885500" is expected split into area code "41" and number
            // "999885500".
            Assert.Equal(("41", "999885500", "Cliente 5540"), (pedido.cliente.telefone.codigoArea, pedido.cliente.telefone.numero, pedido.cliente.nome));
            Assert.Equal(("Rua das Flores", "80000550", -25.4), (pedido.entrega.enderecoEntrega.rua, pedido.entrega.enderecoEntrega.cep, pedido.entrega.enderecoEntrega.coordenadas.latitude));
            // taxaRestaurante and the log's ValorEntrega both carry the 7.5 delivery value stored
            // when the order was taken in.
            Assert.Equal(7.5, pedido.entrega.taxaRestaurante);
            Assert.Equal("Pizza 5540", pedido.items.Single().nome);
            Assert.Equal(("CREDIT", "VISA"), (pedido.pagamento.metodos.Single().metodo, pedido.pagamento.metodos.Single().cartao.bandeira));
            Assert.Equal(("COT-2", "CREDIT VISA", 9m, 7.5m), (log.CotacaoId, log.MetodoPagamento, log.ValorSobDemanda, log.ValorEntrega));

            // Other providers go to the hub's courier request with their sub-provider; a hub failure comes back as a failed response.
            _db.Ok(await servico.SolicitarEntregaDeliveryAsync(OrderOriginProvider.OpenDelivery, OpenDeliveryOriginProvider.PicknGo, codigo, 5500, "COT-3", null));
            Assert.Equal((OrderOriginProvider.OpenDelivery, codigo, 5500, (OpenDeliveryOriginProvider?)OpenDeliveryOriginProvider.PicknGo), _hub.Entregadores.Last());
            // Falha is never cleared, so both calls that follow hit a faulted hub task and must
            // come back with Success false instead of throwing.
            _hub.Falha = new HttpRequestException("sem rede");
            Assert.False((await servico.SolicitarEntregaDeliveryAsync(OrderOriginProvider.OpenDelivery, null, codigo, 5500, "COT-4", null)).Success);
            Assert.False((await servico.SolicitarEntregaDeliveryAsync(OrderOriginProvider.iFood, null, codigo, 5500, "COT-5", forma)).Success);
        }

        [Fact]
        public async Task Fila_cancelada_ou_em_disputa_so_resolve_e_cardapio_sem_resposta_nao_cria_nada()
        {
            // Counts all orders, deleted or not, so the end check shows that the unreadable menu
            // order wrote no row at all.
            var pedidos = Contar("SELECT COUNT(*) FROM PEDIDOS");

            // Cancelled by the platform before it was taken in: the hub entry is resolved, nothing is opened.
            var cancelado = NaFila(5560, "Cliente 5560");
            cancelado.Status = "Cancelado";
            cancelado.CancelamentoStatus = "";
            var r = await Servico().AtenderPedido(cancelado, null, 5500, false);
            Assert.True(r.Success && r.Model.PedidoCancelado && !r.Model.AbrirPedido);
            // In HubFalso only ResolverPedido removes an entry from Pedidos, so this shows the
            // cancelled entry was resolved.
            Assert.False(_hub.Pedidos.ContainsKey(5560));

            // In dispute: only opened for the operator.
            var disputa = NaFila(5561, "Cliente 5561");
            disputa.Status = "Disputa";
            r = await Servico().AtenderPedido(disputa, null, 5500, false);
            Assert.True(r.Model.AbrirPedido);
            // For a disputed entry, CodigoPedidoIntegrado is expected to hold the hub id 5561
            // itself, and no confirmation is sent.
            Assert.Equal(5561, r.Model.CodigoPedidoIntegrado);
            Assert.Empty(_hub.Confirmados);

            // Own web menu whose status cannot be read: the order stays in the queue.
            var cardapio = new PedidoOnlineDto { OrigemPedido = OrigemPedidoOnline.MeldaNia, CodigoPedido = "5562",
                Json = JsonConvert.SerializeObject(new MeldaNia.Dto.MdPedidoDto { Codigo = 5562, CodigoGuid = Guid.NewGuid() }) };
            r = await Servico().AtenderPedido(cardapio, null, 5500, false);
            // The exact resource text is expected as the single error.
            Assert.Equal(Consumer.Resources.Services.PedidoOnlineRes.ImpossivelConfirmarStatusDoPedido, r.ErrorMessages.Single());
            Assert.Equal(pedidos, Contar("SELECT COUNT(*) FROM PEDIDOS"));
        }

        [Fact]
        public async Task Cancelamento_pelo_hub_traduz_as_falhas_em_mensagens()
        {
            // Uses the DeliveryHub member of the service's Bloco directly, bypassing
            // AtenderPedido.
            var hub = Servico().Bloco.DeliveryHub;
            // Motivo and ReasonCode are expected to reach the hub unchanged, recorded as (id,
            // "Cliente desistiu", "501").
            var param = new CancelamentoPedidoParam { Motivo = "Cliente desistiu", TipoCancelamento = new CancellationType { Code = 501, ReasonCode = "501" } };

            Assert.True((await hub.SolicitarCancelamentoPedidoAsync(5550, param)).Success);
            Assert.Equal((5550, "Cliente desistiu", "501"), _hub.Cancelados.Single());
            // A false answer from the hub, with no exception, must produce the fixed failure
            // message.
            _hub.CancelamentoAceito = false;
            Assert.Equal("Não foi possível efetuar o cancelamento.", (await hub.SolicitarCancelamentoPedidoAsync(5551, param)).Message);
            // Falha stays set after each step and is only replaced, so each call sees the current
            // exception type and the message prefix that type should produce.
            _hub.Falha = new HttpRequestException("x");
            Assert.StartsWith("Erro na requisição HTTP", (await hub.SolicitarCancelamentoPedidoAsync(5552, param)).Message);
            _hub.Falha = new TimeoutException("x");
            Assert.StartsWith("Tempo de espera", (await hub.SolicitarCancelamentoPedidoAsync(5553, param)).Message);
            _hub.Falha = new TaskCanceledException("x");
            Assert.StartsWith("Task foi cancelada", (await hub.SolicitarCancelamentoPedidoAsync(5554, param)).Message);
        }
    }

    /// <summary>The delivery hub played in memory: its queue entries and what the POS asked of it. With Falha set, its calls and lookups fail.</summary>
    public sealed class HubFalso : IDHServiceFactory, IAppSettingsService, IIntegrationOrderDataService, IShippingOrderDataService, IIntegrationOrderService,
        IShippingOrderService, IIfoodService, IIntegrationMerchantService, IIntegrationReviewsService, IIntegrationProviderService, IIntegrationHandshakeService
    {
        /// <summary>
        /// Hub queue entries by id. NaFila adds entries, tests edit their flags in place, and
        /// ResolverPedido removes them.
        /// </summary>
        public Dictionary<int, OrderIntegration> Pedidos { get; } = new Dictionary<int, OrderIntegration>();
        /// <summary>
        /// Local order code to hub id, filled by tests; lookups by local order go through it.
        /// </summary>
        public Dictionary<int, int> PorPedido { get; } = new Dictionary<int, int>();
        /// <summary>
        /// Every ConfirmarPedido call, recorded before the configured result is returned, even when
        /// that result is a failure.
        /// </summary>
        public List<(int, int?, int, string)> Confirmados { get; } = new List<(int, int?, int, string)>();
        public List<(int, int)> ConfirmadosLocal { get; } = new List<(int, int)>();
        public List<(int, int)> Desfeitos { get; } = new List<(int, int)>();
        /// <summary>
        /// Only status changes the hub accepted; failed ones are not added.
        /// </summary>
        public List<(OrderStatus, int)> Status { get; } = new List<(OrderStatus, int)>();
        public List<(int, string, string)> Cancelados { get; } = new List<(int, string, string)>();
        /// <summary>
        /// Full courier orders sent with their log, recorded even when Falha makes the call fail.
        /// </summary>
        public List<(PedidoEntregaModel, LogSobDemandaModel)> Entregas { get; } = new List<(PedidoEntregaModel, LogSobDemandaModel)>();
        /// <summary>
        /// Courier requests by local order, recorded only while Falha is null.
        /// </summary>
        public List<(OrderOriginProvider, int, int, OpenDeliveryOriginProvider?)> Entregadores { get; } = new List<(OrderOriginProvider, int, int, OpenDeliveryOriginProvider?)>();
        /// <summary>
        /// Result of ConfirmarPedido; defaults to success.
        /// </summary>
        public StatusChangeResult Confirmacao { get; set; } = StatusChangeResult.Ok();
        public StatusChangeResult StatusResultado { get; set; } = StatusChangeResult.Ok();
        public RetornoSolicitacaoDeliveryModel Entrega { get; set; } = new RetornoSolicitacaoDeliveryModel();
        public bool CancelamentoAceito { get; set; } = true;
        /// <summary>
        /// When set, every call routed through Responder returns a faulted task, and lookups
        /// through Achar throw it.
        /// </summary>
        public Exception Falha { get; set; }

        /// <summary>
        /// Returns a faulted task instead of throwing, so the caller sees the exception only when
        /// it awaits the result.
        /// </summary>
        private Task<T> Responder<T>(T valor) => Falha != null ? Task.FromException<T>(Falha) : Task.FromResult(valor);
        /// <summary>
        /// Throws Falha directly; otherwise a missing id gives null rather than an exception.
        /// </summary>
        private OrderIntegration Achar(int id) => Falha != null ? throw Falha : Pedidos.TryGetValue(id, out var p) ? p : null;
        /// <summary>
        /// With no mapping it still goes through Achar (with -1), so Falha is still thrown, and
        /// otherwise null comes back unless an entry -1 exists.
        /// </summary>
        private OrderIntegration PorLocal(int local) => PorPedido.TryGetValue(local, out var id) ? Achar(id) : Achar(-1);

        public CustomApiProvider CustomApiProvider => null;
        /// <summary>
        /// Each factory method returns this same instance, so all services the code creates share
        /// the recorded lists and the queue.
        /// </summary>
        public IAppSettingsService CreateAppSettingsService() => this;
        public IIntegrationOrderDataService CreateIntegrationOrderDataService() => this;
        public IShippingOrderDataService CreateShippingOrderDataService() => this;
        public IIntegrationOrderService CreateIntegrationOrderService() => this;
        public IShippingOrderService CreateShippingOrderService() => this;
        public IIfoodService CreateIfoodService() => this;
        public IIntegrationMerchantService CreateIntegrationMerchantService() => this;
        public IIntegrationReviewsService CreateIntegrationReviewsService() => this;
        public IIntegrationProviderService CreateIntegrationProviderService() => this;
        public IIntegrationHandshakeService CreateIntegrationHandshakeService() => this;

        // Settings: nothing configured.
        public AppSettingsModel Ler(short providerId, short? subProviderId = null) => null;
        public IExecutionResponse SalvarConfig(short providerId, AppSettingsModel model) => new ExecutionResponse();
        public IExecutionResponse Configurar(short providerId, short? subProviderId = null) => new ExecutionResponse();
        public void Excluir(short providerId, short? subProviderId = null) { }
        public void RegistrarDesconexao(short providerId, DesconexaoModel desconexao) { }
        public void LimparDesconexao(short providerId, string origem) { }
        /// <summary>
        /// No logistics sub-providers are reported as active.
        /// </summary>
        public ListResponse<OpenDeliveryOriginProvider> ListarProvidersLogisticaAtivos(short providerId) => new ListResponse<OpenDeliveryOriginProvider>(new List<OpenDeliveryOriginProvider>());
        public SingleResponse<ProviderInfo> SelecionarProvider(short providerId) => new SingleResponse<ProviderInfo>();
        public SingleResponse<short?> SalvarProvider(ProviderUpdateParam param) => new SingleResponse<short?>();
        public short? ObterPrimeiraIntegracaoDeliveryCustom() => null;

        // Queue entries.
        public List<OrderIntegration> ListaOrderIntegration(short providerId, StatusOrderIntegration status) => Pedidos.Values.ToList();
        /// <summary>
        /// Pending means not marked ISINTEGRATED; DELETEDAT is not considered here.
        /// </summary>
        public List<OrderIntegration> ListarPedidosPendentes(short providerId) => Pedidos.Values.Where(p => !p.ISINTEGRATED).ToList();
        public OrderIntegration SelectWithIncludes(int orderIntegrationId) => Achar(orderIntegrationId);
        public OrderIntegration SelectPorPedido(int localOrderId) => PorLocal(localOrderId);
        public OrderIntegration SelectPorPedidoWithIncludes(int localOrderId) => PorLocal(localOrderId);
        public OrderIntegration SelectPorPedidoWithProvider(int localOrderId) => PorLocal(localOrderId);
        public OrderIntegration SelectPorPedidoWithFaultItems(int localOrderId) => PorLocal(localOrderId);
        /// <summary>
        /// Uses the indexer, so an unknown id throws KeyNotFoundException instead of returning a
        /// default status.
        /// </summary>
        public StatusOrderIntegration ObterUltimoPedidoStatus(int orderIntegrationId) => Pedidos[orderIntegrationId].STATUSORDER;
        /// <summary>
        /// Returns false for an unknown id; with Falha set it throws before removing anything.
        /// </summary>
        public bool ResolverPedido(int orderIntegrationId) => Achar(orderIntegrationId) != null && Pedidos.Remove(orderIntegrationId);
        /// <summary>
        /// True when the local order maps to an existing entry; the fault item id is not checked.
        /// </summary>
        public bool RevisarFaultItem(int localOrderId, int faultItemId) => PorLocal(localOrderId) != null;
        /// <summary>
        /// Records the undo as (local, hub) and always reports success.
        /// </summary>
        public bool DesfazerAtendimentoPedido(int localOrderId, int orderIntegrationId) { Desfeitos.Add((localOrderId, orderIntegrationId)); return true; }
        /// <summary>
        /// Note the order (hub id, local order), the reverse of Desfeitos.
        /// </summary>
        public bool ConfirmarPedidoSemNotificarProvider(int orderIntegrationId, int localOrderId, int localUserId, string machine) { ConfirmadosLocal.Add((orderIntegrationId, localOrderId)); return true; }
        /// <summary>
        /// The shipping-data lookup has the same signature as the order-data one, so it is
        /// implemented explicitly and finds no shipping record.
        /// </summary>
        OrderShipping IShippingOrderDataService.SelectPorPedido(int localOrderId) => null;

        // The platforms, through the hub.
        public Task<List<EventoModel>> ReceberEventos(short providerId, OpenDeliveryOriginProvider? subProvider) => Task.FromResult(new List<EventoModel>());
        public Task<StatusChangeResult> ConfirmarPedido(int orderIntegrationId, int? orderLocalId, int localUserId, string machine)
        {
            Confirmados.Add((orderIntegrationId, orderLocalId, localUserId, machine));
            return Responder(Confirmacao);
        }
        public Task<bool> SolicitarCancelamentoPedido(int orderIntegrationId, SolicitacaoCancelamentoParam param)
        {
            // Records the reason code from Tipo, or null when no type was given.
            Cancelados.Add((orderIntegrationId, param.Motivo, param.Tipo?.ReasonCode));
            return Responder(CancelamentoAceito);
        }
        public Task<StatusChangeResult> AlterarStatusPedidoComResultado(OrderStatus status, int orderIntegrationId)
        {
            // The change is recorded when the configured result succeeds; with Falha set it may be
            // recorded and still fail on await.
            if (StatusResultado.Success) Status.Add((status, orderIntegrationId));
            return Responder(StatusResultado);
        }
        public Task<List<CancellationType>> ListaCodigosCancelamentos(int orderIntegrationId) => Task.FromResult(new List<CancellationType>());
        public Task<LiberacaoDeliveryModel> ObterLiberacaoDelivery(OrderOriginProvider provider, double latitude, double longitude) => Responder(new LiberacaoDeliveryModel());
        public Task<LiberacaoDeliveryModel> ObterLiberacaoDelivery(OrderOriginProvider provider, int localOrderId, OpenDeliveryOriginProvider? subProvider) => Responder(new LiberacaoDeliveryModel());
        public Task<bool> CancelarEntregador(OrderOriginProvider provider, int orderIntegrationId) => Responder(true);
        public Task<RetornoSolicitacaoDeliveryModel> SolicitarEntregaDelivery(OrderOriginProvider provider, PedidoEntregaModel order, LogSobDemandaModel log)
        {
            // Added before Responder, so a request made while Falha is set still shows up in
            // Entregas.
            Entregas.Add((order, log));
            return Responder(Entrega);
        }
        public Task<RetornoSolicitacaoDeliveryModel> SolicitarEntregador(OrderOriginProvider provider, int localOrderId, int localUserId, FormaPagamentoEntrega formaPagamento, LogSobDemandaModel log, OpenDeliveryOriginProvider? subProvider)
        {
            // Unlike Entregas, a failed call leaves Entregadores unchanged, so Last() still shows
            // the previous successful request.
            if (Falha == null) Entregadores.Add((provider, localOrderId, localUserId, subProvider));
            return Responder(Entrega);
        }
        public Task<RastreamentoPedidoResponseModel> RastrearPedido(OrderOriginProvider provider, int localOrderId) => Responder(new RastreamentoPedidoResponseModel());
        /// <summary>
        /// A fixed loopback link is returned; no test here reads it.
        /// </summary>
        public Task<string> SolicitarUrlCodigoVinculo() => Responder("http://127.0.0.1/vinculo");
        public Task<bool> AutorizarTokenAcesso(string authorizationCode) => Responder(true);
        public Task<ListResponse<LojaStatusModel>> ObterStatusLoja(OrderOriginProvider app) => Responder(new ListResponse<LojaStatusModel>());
        public Task<ListResponse<LojaModel>> ObterLojas(OrderOriginProvider app) => Responder(new ListResponse<LojaModel>());
        public Task<IExecutionResponse> VincularLojaAsync(OrderOriginProvider app) => Responder<IExecutionResponse>(new ExecutionResponse());
        public Task<IExecutionResponse> VincularServicoLogisticaAsync(OrderOriginProvider app, MerchantDto merchant) => Responder<IExecutionResponse>(new ExecutionResponse());
        public Task<IExecutionResponse> RemoverServicoLogisticaAsync(OrderOriginProvider app, MerchantDto merchant) => Responder<IExecutionResponse>(new ExecutionResponse());
        public Task<IExecutionResponse> ValidarCredenciaisServicoLogisticaAsync(OrderOriginProvider app, OpenDeliveryConfig config) => Responder<IExecutionResponse>(new ExecutionResponse());
        public Task<IExecutionResponse> AlterarStatusLojaAsync(OrderOriginProvider app, bool online) => Responder<IExecutionResponse>(new ExecutionResponse());
        public Task<AvaliacoesModel> ObterAvaliacoes(OrderOriginProvider provider, int pagina, int quantidade, DateTime dataInicial, DateTime dataFinal, string merchantId) => Responder(new AvaliacoesModel());
        public Task<IExecutionResponse> InicializarAsync(OrderOriginProvider provider, bool forcarAtualizacao = false) => Responder<IExecutionResponse>(new ExecutionResponse());
        /// <summary>
        /// No negotiations are ever pending, and Falha is ignored.
        /// </summary>
        public List<OrderIntegration> ListarNegociacoesPendentes(short providerId) => new List<OrderIntegration>();
    }
}
