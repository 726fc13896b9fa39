/*
 * Tests of the older order service against the shared database. Each test gets the service through
 * `Servico`, which resets the settings it depends on. Rows are built with the helpers (`Produto`,
 * `Item`, `Contato`, `Delivery`, `PedidoComItens`), the service method is called, and the outcome
 * is read back with raw SQL on PEDIDOS, ITENSPEDIDO, PRODUTODETALHE, ESTOQUEMOVIMENTACAO and
 * FILAMENSAGEM. Order numbers, names and contacts carry a per-test number (5001, 5010, ...), so
 * the queries only pick up that test's rows.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using CALVONO.Common;
using CALVONO.Consumer.Data.DbClient;
using CALVONO.Consumer.Data.Entities;
using Consumer.Services.Estoque;
using Consumer.Services.Pedido;
using Xunit;
using PedidoLegado = Consumer.Services.Pedido.PedidoService;

namespace Consumer.Services.Tests
{
    /// <summary>
    /// The older order service (Consumer.Services.Pedido): new orders with their items, ticket numbers and tags,
    /// service fee and totals, the message queue (FILAMENSAGEM) and the courier change. The POS reaches it from
    /// a ServiceFactory service through its ServiceCreator.
    /// </summary>
    [Collection(ServicosCollection.Name)]
    public class PedidoLegadoTests
    {
        /// <summary>
        /// Shared database helper of the test collection, used to insert rows, run SQL, create
        /// users and factories, and unwrap successful responses with `Ok`.
        /// </summary>
        private readonly ServicosFixture _db;
        public PedidoLegadoTests(ServicosFixture db) { _db = db; }

        /// <summary>The single-row settings the service reads, set for these tests (10% service fee).</summary>
        private PedidoLegado Servico(ServiceFactory fabrica, string agrupar = "S", bool appEntregador = false)
        {
            // Every call rewrites these settings. A second `Servico` call in the same test, such
            // as the one with the courier app turned off, therefore resets fee, grouping, ticket
            // numbers and the app flag.
            _db.IniciarComoPdv();
            _db.Ok(fabrica.CriarConfiguracaoService().Salvar(ParametrosEnum.AppEntregadorAtivo, appEntregador));
            _db.Sql("UPDATE CONFIG SET TAXASERVICO = 10, AGRUPARITENS = @p0", agrupar);
            // Ticket numbers are switched off here, so new orders get no SENHA unless a test turns
            // them back on, as the ticket-number test does.
            _db.Sql("UPDATE PEDIDOSENHA SET UTILIZAR = 'N'");
            // The legacy service is reached by casting the factory's order service to
            // `ServiceUnit` and asking its creator for a new instance.
            return ((ServiceUnit)fabrica.CriarPedidoService(null)).SrvCreator.CriarPedidoService();
        }

        /// <summary>A product with one variant (unit "un"); returns the variant's code.</summary>
        private int Produto(string nome, decimal preco, int tipo = 1, string isento = "N", decimal? estoque = null)
        {
            // Each product gets its own unit row, so repeated calls never depend on a unit that
            // already exists.
            var unidade = _db.Inserir("INSERT INTO UNIDADECOMERCIALIZACAO (SIGLA, DESCRICAO) VALUES ('un', 'Unidade')");
            var produto = _db.Inserir("INSERT INTO PRODUTOS (NOME, PRECOVENDA, CODIGOPRODUTOTIPO, ISENTOTAXASERVICO, PERSONALIZAVEL, CODIGOUNIDADECOMERCIAL, " +
                "CODIGOETIQUETA, ESTOQUEMINIMO, ESTOQUEATUAL, ESTOQUECONTROLADO, DESCONTINUADO, ITEMCOZINHA) VALUES (@p0, @p1, @p2, @p3, 0, @p4, 0, 0, 0, 'N', 'N', 'N')",
                nome, preco, tipo, isento, unidade);
            // The variant's cost is always 2, which is why added items show PRECOCUSTO 2.00. Stock
            // control is on only when `estoque` is given. The variant code is returned, and that
            // code is what `Item` and the SQL checks use.
            return _db.Inserir("INSERT INTO PRODUTODETALHE (CODIGOPRODUTO, PRECOVENDA, PRECOCUSTO, ESTOQUECONTROLADO, ESTOQUEATUAL, DATAINSERT) VALUES (@p0, @p1, 2, @p2, @p3, CURRENT_TIMESTAMP)",
                produto, preco, estoque.HasValue ? 1 : 0, estoque ?? 0m);
        }

        /// <summary>An order item as the POS builds it, on the service's own context.</summary>
        private static ITENSPEDIDO Item(PedidoLegado servico, int codDetalhe, decimal quantidade, string detalhes = null)
        {
            // The variant is loaded with its product and unit through the service's own context,
            // so the item refers to an entity tracked by the context that saves the order.
            var detalhe = servico.Db.PRODUTODETALHE.Include(d => d.PRODUTOS.UNIDADECOMERCIALIZACAO1).Single(d => d.CODIGO == codDetalhe);
            // The unit price is copied from the variant, so a test that wants another price (the
            // combo children, the missing-price case) overwrites it afterwards.
            return new ITENSPEDIDO { PRODUTODETALHE = detalhe, QUANTIDADE = quantidade, VALORUNITARIO = detalhe.PRECOVENDA, DETALHES = detalhes, CODIGOPEDIDOORIGEM = 1 };
        }

        private int Contato(string nome, params int[] funcoes)
        {
            // The contact is created first, then one CONTATOFUNCAO row is added per role given, so
            // a contact with no roles gets none.
            var codigo = _db.Inserir("INSERT INTO CONTATOS (NOME, TIPO) VALUES (@p0, 'AA')", nome);
            foreach (var funcao in funcoes)
                _db.Sql("INSERT INTO CONTATOFUNCAO (CODIGOCONTATO, CODIGOFUNCAO) VALUES (@p0, @p1)", codigo, funcao);
            return codigo;
        }

        /// <summary>
        /// The column name is inserted into the SQL text; only the order code is passed as a
        /// parameter.
        /// </summary>
        private object Campo(int codPedido, string coluna) => _db.Sql($"SELECT {coluna} FROM PEDIDOS WHERE CODIGO = @p0", codPedido);

        /// <summary>
        /// Counts queue messages whose JSON has `"CodigoPedido":N` followed by "}" or ",". Order
        /// 507 therefore does not match a message for order 5070, because the next character there
        /// is "0".
        /// </summary>
        private int Mensagens(string tag, string nome, int codPedido) =>
            Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM FILAMENSAGEM WHERE TAG = @p0 AND NOME = @p1 AND (MENSAGEM CONTAINING @p2 || '}' OR MENSAGEM CONTAINING @p2 || ',')",
                tag, nome, $"\"CodigoPedido\":{codPedido}"));

        [Fact]
        public void Cria_pedido_de_mesa_com_itens_e_taxa_de_servico_do_config()
        {
            var codUsuario = _db.Usuario("pleg5001");
            var refri = Produto("Refri 5001", 6.50m);
            using (var fabrica = _db.Fabrica())
            {
                var servico = Servico(fabrica);
                var faltas = new List<ItemSemEstoque>();
                // Number 5001, three people, one item of 2 refrigerantes with free-text details,
                // and a shortage list that must stay empty.
                var pedido = servico.CriarNovoPedido(5001, "Mesa 5001", null, null, PedidoOrigens.Desktop, 3,
                    new List<ITENSPEDIDO> { Item(servico, refri, 2, "gelado,sem gelo,") }, codUsuario, itensSemEstoque: faltas);

                Assert.Empty(faltas);
                Assert.Equal(5001, Convert.ToInt32(Campo(pedido.CODIGO, "NUMERO")));
                // A new table order without an explicit tag gets "M-NV".
                Assert.Equal("M-NV", Campo(pedido.CODIGO, "TAG"));
                Assert.Equal(10m, Convert.ToDecimal(Campo(pedido.CODIGO, "PERCENTUALTAXASERVICO")));
                Assert.Equal(codUsuario, Convert.ToInt32(Campo(pedido.CODIGO, "CODIGOUSUARIOCRIADOR")));
                Assert.Equal(DBNull.Value, Campo(pedido.CODIGO, "DATADELETE"));
                // No ticket number, because `Servico` switched ticket numbers off.
                Assert.Equal(DBNull.Value, Campo(pedido.CODIGO, "SENHA"));
                // The details "gelado,sem gelo," are saved as "gelado, sem gelo": the trailing
                // comma is dropped and a space follows each comma. The item also gets type 1 and
                // is not yet printed.
                Assert.Equal("Refri 5001|2.0000|6.50|1|gelado, sem gelo|N", _db.Sql(
                    "SELECT NOMEPRODUTO || '|' || QUANTIDADE || '|' || VALORUNITARIO || '|' || CODIGOITEMPEDIDOTIPO || '|' || DETALHES || '|' || IMPRESSO FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0", pedido.CODIGO));
            }
        }

        [Fact]
        public void Cria_pedido_com_itens_sem_lista_de_itens_sem_estoque()
        {
            var suco = Produto("Suco 5002", 7m);
            using (var fabrica = _db.Fabrica())
            {
                var servico = Servico(fabrica);
                // The shortage list is left out here, and the order is still created and saved.
                var pedido = servico.CriarNovoPedido(5002, "Mesa 5002", null, null, PedidoOrigens.Desktop, 1,
                    new List<ITENSPEDIDO> { Item(servico, suco, 1) }, 0);

                Assert.Equal(DBNull.Value, Campo(pedido.CODIGO, "DATADELETE"));
                Assert.Equal("Suco 5002|1.0000", _db.Sql("SELECT NOMEPRODUTO || '|' || QUANTIDADE FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0", pedido.CODIGO));
            }
        }

        [Fact]
        public void Adiciona_itens_agrupados_e_baixa_o_estoque()
        {
            var codUsuario = _db.Usuario("pleg5010");
            var garcom = Contato("Garçom 5010", (int)FuncoesColaborador.ColaboradorGarcom);
            var lanche = Produto("Lanche 5010", 18m, estoque: 10m);
            using (var fabrica = _db.Fabrica())
            {
                var servico = Servico(fabrica);
                // The waiter is given on the empty order, and again when the item is added.
                var pedido = servico.CriarNovoPedido(5010, "Mesa 5010", null, garcom, PedidoOrigens.Desktop, 1, null, codUsuario);
                var resposta = _db.Ok(servico.AdicionarItemPedido(new List<ITENSPEDIDO> { Item(servico, lanche, 3) }, 3, pedido.CODIGO, garcom, true, codUsuario));

                // An empty model means no variant was short of stock.
                Assert.Empty(resposta.Model);
                Assert.Equal(garcom, Convert.ToInt32(Campo(pedido.CODIGO, "CODIGOCOLABORADOR")));
                Assert.Equal($"3.0000|18.00|{garcom}|2.00", _db.Sql("SELECT QUANTIDADE || '|' || VALORUNITARIO || '|' || CODIGOCOLABORADOR || '|' || PRECOCUSTO FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0", pedido.CODIGO));
                // Stock 10 minus 3 added = 7, with one outgoing movement "S" of -3 that ends at 7.
                Assert.Equal(7m, Convert.ToDecimal(_db.Sql("SELECT ESTOQUEATUAL FROM PRODUTODETALHE WHERE CODIGO = @p0", lanche)));
                Assert.Equal("S|-3.0000|7.0000", _db.Sql("SELECT M.TIPO || '|' || M.QTD || '|' || M.QTDFINAL FROM ESTOQUEMOVIMENTACAO M JOIN ITENSPEDIDO I ON I.CODIGO = M.CODIGOITEMPEDIDO WHERE I.CODIGOPEDIDO = @p0", pedido.CODIGO));
            }
        }

        [Fact]
        public void Promocao_de_valor_fixo_grava_o_item_pelo_valor_promocional()
        {
            var codUsuario = _db.Usuario("pleg5015");
            var lanche = Produto("Lanche 5015", 18m);
            // An active promotion for the desktop origin only, scheduled all day on each of the 7
            // weekdays, so it applies whenever the test runs.
            var promocao = _db.Inserir("INSERT INTO PROMOCAO (NOME, STATUS, DESKTOP, COMANDAMOBILE, CARDAPIODIGITAL, MELDANIA, TOTEM, DATAINSERT) " +
                "VALUES ('Fixo 5015', 'Ativa', 1, 0, 0, 0, 0, CURRENT_TIMESTAMP)");
            for (var dia = 0; dia < 7; dia++)
                _db.Sql("INSERT INTO PROMOCAOAGENDA (CODIGOPROMOCAO, DIASEMANA, HORAINICIO, HORAFIM, DATAINSERT) VALUES (@p0, @p1, '00:00', '23:59:59', CURRENT_TIMESTAMP)", promocao, dia);
            _db.Sql("INSERT INTO PROMOCAOPRODUTODETALHE (CODIGOPROMOCAO, CODIGOPRODUTODETALHE, VALORQTDPROMOCIONAL, TIPO, DATAINSERT) " +
                "VALUES (@p0, @p1, 12, 'Valor Fixo', CURRENT_TIMESTAMP)", promocao, lanche);
            using (var fabrica = _db.Fabrica())
            {
                var servico = Servico(fabrica);
                var pedido = servico.CriarNovoPedido(5015, "Mesa 5015", null, null, PedidoOrigens.Desktop, 1, null, codUsuario);
                _db.Ok(servico.AdicionarItemPedido(new List<ITENSPEDIDO> { Item(servico, lanche, 1) }, 1, pedido.CODIGO, null, true, codUsuario));

                // The fixed promotional value replaces the price (12.00 instead of 18.00), and "
                // (promo)" is appended to the product name.
                Assert.Equal("Lanche 5015 (promo)|12.00", _db.Sql("SELECT NOMEPRODUTO || '|' || VALORUNITARIO FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0", pedido.CODIGO));
            }
        }

        [Fact]
        public void Itens_sem_agrupar_falta_de_estoque_item_sem_valor_e_tipo_desconhecido()
        {
            var codUsuario = _db.Usuario("pleg5020");
            var suco = Produto("Suco 5020", 7m);
            var pouco = Produto("Vinho 5020", 90m, estoque: 1m);
            var parte = Produto("Parte 5020", 1m, tipo: 3);
            using (var fabrica = _db.Fabrica())
            {
                // With negative stock not allowed, asking for more than stock must fail.
                _db.Ok(fabrica.CriarConfiguracaoService().Salvar(ParametrosEnum.PermiteEstoqueNegativoProdutos, false));
                var servico = Servico(fabrica, agrupar: "N");
                var pedido = servico.CriarNovoPedido(5020, "Mesa 5020", null, null, PedidoOrigens.Desktop, 1, null, codUsuario);

                // Without grouping each unit is its own row.
                _db.Ok(servico.AdicionarItemPedido(new List<ITENSPEDIDO> { Item(servico, suco, 3) }, 3, pedido.CODIGO, null, false, codUsuario));
                // Three units become three rows of quantity 1, totalling 3.
                Assert.Equal("3|3.0000", _db.Sql("SELECT COUNT(*) || '|' || SUM(QUANTIDADE) FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0 AND QUANTIDADE = 1", pedido.CODIGO));

                // Not enough stock: nothing is written and the shortage is returned.
                var falta = servico.AdicionarItemPedido(new List<ITENSPEDIDO> { Item(servico, pouco, 2) }, 2, pedido.CODIGO, null, true, codUsuario);
                Assert.False(falta.Success);
                // The shortage names the 2 units requested. The item count stays at 3 and the
                // stock stays at 1, so the failed add wrote nothing.
                Assert.Equal(2m, falta.Model.Single().QuantidadeSolicitada);
                Assert.Equal(3, Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0", pedido.CODIGO)));
                Assert.Equal(1m, Convert.ToDecimal(_db.Sql("SELECT ESTOQUEATUAL FROM PRODUTODETALHE WHERE CODIGO = @p0", pouco)));

                var semValor = Item(servico, suco, 1);
                semValor.VALORUNITARIO = null;
                // An item with no unit price, and a product of type 3, both throw, and neither
                // leaves a row behind.
                Assert.ThrowsAny<Exception>(() => servico.AdicionarItemPedido(new List<ITENSPEDIDO> { semValor }, 1, pedido.CODIGO, null, true, codUsuario));
                Assert.ThrowsAny<Exception>(() => servico.AdicionarItemPedido(new List<ITENSPEDIDO> { Item(servico, parte, 1) }, 1, pedido.CODIGO, null, true, codUsuario));
                Assert.Equal(3, Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0", pedido.CODIGO)));
            }
        }

        [Fact]
        public void Novo_pedido_colaborador_por_tipo_usuario_zero_e_taxa_so_em_mesa()
        {
            var garcom = Contato("Garçom 5030", (int)FuncoesColaborador.ColaboradorGarcom);
            var promotor = Contato("Promotor 5030", (int)FuncoesColaborador.ColaboradorPromotoria);
            using (var fabrica = _db.Fabrica())
            {
                var servico = Servico(fabrica);
                // A table order with a promoter, no creator user (0) and a "M" tag.
                var mesa = servico.CriarNovoPedido(5030, "Mesa 5030", null, promotor, PedidoOrigens.Desktop, 2, null, 0, tag: "M");
                Assert.Equal(DBNull.Value, Campo(mesa.CODIGO, "CODIGOCOLABORADOR"));   // a table keeps waiters only
                Assert.Equal(DBNull.Value, Campo(mesa.CODIGO, "CODIGOUSUARIOCRIADOR")); // user 0 is no creator
                // Tag "M" is stored padded and is read back with TRIM. Account and print requests
                // start at "N".
                Assert.Equal("M|Mesa 5030|2|N|N", _db.Sql("SELECT TRIM(TAG) || '|' || NOME || '|' || QUANTIDADEPESSOAS || '|' || CONTASOLICITADA || '|' || IMPRESSAOSOLICITADA FROM PEDIDOS WHERE CODIGO = @p0", mesa.CODIGO));

                // A counter order uses the `Balcao` type value as its number. It keeps the
                // promoter, takes no service-fee percentage, and turns a null name into an empty
                // string.
                var balcao = servico.CriarNovoPedido((int)PedidosTipo.Balcao, null, null, promotor, PedidoOrigens.Desktop, 1, null, 0);
                Assert.Equal(promotor, Convert.ToInt32(Campo(balcao.CODIGO, "CODIGOCOLABORADOR")));
                Assert.Equal(DBNull.Value, Campo(balcao.CODIGO, "PERCENTUALTAXASERVICO"));
                Assert.Equal("", Campo(balcao.CODIGO, "NOME"));

                // A counter order drops a waiter, while a delivery order keeps the same waiter and
                // also takes no fee percentage.
                var balcaoGarcom = servico.CriarNovoPedido((int)PedidosTipo.Balcao, "B 5030", null, garcom, PedidoOrigens.Desktop, 1, null, 0);
                Assert.Equal(DBNull.Value, Campo(balcaoGarcom.CODIGO, "CODIGOCOLABORADOR"));
                var delivery = servico.CriarNovoPedido((int)PedidosTipo.Delivery, "D 5030", null, garcom, PedidoOrigens.Desktop, 1, null, 0);
                Assert.Equal(garcom, Convert.ToInt32(Campo(delivery.CODIGO, "CODIGOCOLABORADOR")));
                Assert.Equal(DBNull.Value, Campo(delivery.CODIGO, "PERCENTUALTAXASERVICO"));
            }
        }

        [Fact]
        public void Senha_por_modulo_pula_senhas_em_uso_e_tag_e_atualizada()
        {
            using (var fabrica = _db.Fabrica())
            {
                var servico = Servico(fabrica);
                // Ticket numbers are on for modules M and B from 5100, and an open order already
                // holds 5102.
                _db.Sql("UPDATE PEDIDOSENHA SET UTILIZAR = 'S', MODULOS = 'MB', NUMEROATUAL = 5100");
                _db.Inserir("INSERT INTO PEDIDOS (NUMERO, DATAABERTURA, NOME, TAG, QUANTIDADEPESSOAS, CODIGOPEDIDOORIGEM, SENHA, CONTASOLICITADA, IMPRESSAOSOLICITADA) " +
                    "VALUES (5040, CURRENT_TIMESTAMP, 'Ocupa 5102', 'M', 1, 1, 5102, 'N', 'N')");
                try
                {
                    var mesa = servico.CriarNovoPedido(5041, "Mesa 5041", null, null, PedidoOrigens.Desktop, 1, null, 0);
                    var balcao = servico.CriarNovoPedido((int)PedidosTipo.Balcao, "B 5041", null, null, PedidoOrigens.Desktop, 1, null, 0);
                    var mesa2 = servico.CriarNovoPedido(5042, "Mesa 5042", null, null, PedidoOrigens.Desktop, 1, null, 0);
                    var delivery = servico.CriarNovoPedido((int)PedidosTipo.Delivery, "D 5041", null, null, PedidoOrigens.Desktop, 1, null, 0);

                    // 5101 goes to the first table. 5102 is skipped because it is in use, so the
                    // counter gets 5103. The next table gets 5104, the delivery gets none, and the
                    // counter ends at 5104.
                    Assert.Equal(5101, Convert.ToInt32(Campo(mesa.CODIGO, "SENHA")));
                    Assert.Equal(5103, Convert.ToInt32(Campo(balcao.CODIGO, "SENHA")));
                    Assert.Equal(5104, Convert.ToInt32(Campo(mesa2.CODIGO, "SENHA")));
                    Assert.Equal(DBNull.Value, Campo(delivery.CODIGO, "SENHA")); // no "D" in MODULOS
                    Assert.Equal(5104, Convert.ToInt32(_db.Sql("SELECT NUMEROATUAL FROM PEDIDOSENHA")));

                    _db.Ok(servico.AtualizarTagAsync(mesa.CODIGO, "M-OK").Result);
                    Assert.Equal("M-OK", Campo(mesa.CODIGO, "TAG"));
                    // Updating the tag of a nonexistent (negative) order code fails.
                    Assert.False(servico.AtualizarTagAsync(-5041, "M").Result.Success);
                }
                finally { _db.Sql("UPDATE PEDIDOSENHA SET UTILIZAR = 'N'"); }
            }
        }

        /// <summary>An order of the given type with 2 x 25.00 that takes the service fee and 1 x 20.00 exempt from it.</summary>
        private PEDIDOS PedidoComItens(PedidoLegado servico, int numero, string nome)
        {
            // 2 x 25.00 that take the fee plus 1 x 20.00 exempt gives 70.00 of items, of which
            // 50.00 is taxable.
            var itens = new List<ITENSPEDIDO> { Item(servico, Produto("Prato " + nome, 25m), 2), Item(servico, Produto("Isento " + nome, 20m, isento: "S"), 1) };
            return servico.CriarNovoPedido(numero, nome, null, null, PedidoOrigens.Desktop, 2, itens, 0, itensSemEstoque: new List<ItemSemEstoque>());
        }

        [Fact]
        public void Calcula_taxa_de_servico_e_totais_do_pedido()
        {
            using (var fabrica = _db.Fabrica())
            {
                var servico = Servico(fabrica);
                var pedido = PedidoComItens(servico, 5050, "Mesa 5050");
                _db.Ok(servico.CalcularTotaisPedido(pedido.CODIGO));
                // The fee is 10% of the 50.00 taxable part = 5.00, not 10% of 70.00.
                Assert.Equal("70.00|10.0000|5.00|0.00", _db.Sql("SELECT VALORTOTALITENS || '|' || PERCENTUALTAXASERVICO || '|' || TOTALSERVICO || '|' || TOTALDESCONTO FROM PEDIDOS WHERE CODIGO = @p0", pedido.CODIGO));

                var servico2 = Servico(fabrica);
                // A second service from the same factory reads the saved totals: 70 + 5 = 75 to
                // pay, all of it still open.
                var resumo = _db.Ok(servico2.SelecionarTotaisPedido(pedido.CODIGO)).Model;
                Assert.Equal(75m, resumo.ValorTotal);
                Assert.Equal(75m, resumo.ValorRestantePagar);
                // Split among 3 people, 75 / 3 = 25 each.
                var valores = _db.Ok(servico2.CalcularAplicarValoresPedido(pedido.CODIGO, 3)).Model;
                Assert.Equal(70m, valores.ValorTotalItens);
                Assert.Equal(5m, valores.ValorTotalServico);
                Assert.Equal(75m, valores.ValorTotalPagar);
                Assert.Equal(75m, valores.ValorRestantePagar);
                Assert.Equal(25m, valores.ValorPorPessoa);
                // The fee on a partial amount of 30 at 10% is 3.
                Assert.Equal(3m, _db.Ok(servico2.CalcularTaxaServicoParcial(pedido.CODIGO, 30m)).Model);

                // A preview with other rates takes them, not the stored 10% and no discount.
                var previa = _db.Ok(servico2.CalcularTaxasDescontos(pedido.CODIGO, new TaxaDesconto { PercentualTaxaServico = 20m, PercentualDesconto = 10m })).Model;
                // A 20% fee on the 50.00 taxable part gives 10, and a 10% discount on 70.00 of
                // items gives 7.
                Assert.Equal((10m, 7m), (previa.TotalServico, previa.TotalDesconto));
            }
        }

        [Fact]
        public void Pedido_fechado_com_NFCe_autorizada_nao_esta_disponivel_para_emissao()
        {
            var pedido = _db.Inserir("INSERT INTO PEDIDOS (NUMERO, DATAABERTURA, DATAFECHAMENTO, NOME, QUANTIDADEPESSOAS, CODIGOPEDIDOORIGEM, CONTASOLICITADA, IMPRESSAOSOLICITADA) " +
                "VALUES (5110, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, 'Mesa 5110', 1, 1, 'N', 'N')");
            using (var fabrica = _db.Fabrica())
            {
                var servico = Servico(fabrica);
                // A closed order with no NFC-e row can still be issued. Once an NFCE row with
                // situation 1 exists, the check fails and its message mentions NFC-e.
                _db.Ok(servico.VerificarDisponibilidadeEmissao(pedido));
                _db.Sql("INSERT INTO NFCE (PEDIDO, CODIGONUMERICOALEATORIO, SERIE, NUMERO, CODIGOESTACAO, DATAHORAEMISSAO, SITUACAONFCE) VALUES (@p0, 0, 0, 0, 1, CURRENT_TIMESTAMP, 1)", pedido);
                var emitida = servico.VerificarDisponibilidadeEmissao(pedido);
                Assert.False(emitida.Success);
                Assert.Contains("NFC-e", emitida.Message);
            }
        }

        [Fact]
        public void Taxa_fixa_desconto_percentual_balcao_sem_taxa_e_pedidos_fechados_excluidos_ou_inexistentes()
        {
            using (var fabrica = _db.Fabrica())
            {
                var servico = Servico(fabrica);
                // A fixed fee (no percentage) is kept; a 10% discount is taken on the items.
                var mesa = PedidoComItens(servico, 5060, "Mesa 5060");
                // A fixed fee of 8 is set with no percentage, and the 10% discount on 70.00 of
                // items gives 7.00.
                _db.Ok(servico.AtualizarTaxasDescontos(mesa.CODIGO, new TaxaDesconto { TotalServico = 8m, PercentualDesconto = 10m, ValorEntrega = 0m }));
                _db.Ok(servico.CalcularTotaisPedido(mesa.CODIGO));
                Assert.Equal("8.00|7.00", _db.Sql("SELECT TOTALSERVICO || '|' || TOTALDESCONTO FROM PEDIDOS WHERE CODIGO = @p0", mesa.CODIGO));
                // The share of a fixed fee follows its percentage of the taxable items: 8 / 50 = 16%.
                Assert.Equal(5.6m, _db.Ok(servico.CalcularTaxaServicoParcial(mesa.CODIGO, 35m)).Model);
                // The partial discount keeps the 10% rate: 10% of 7 = 0.7.
                Assert.Equal(0.7m, _db.Ok(servico.CalcularValorDescontoParcial(mesa.CODIGO, 7m)).Model);

                // A counter order takes no service fee even with a percentage set.
                var balcao = PedidoComItens(servico, (int)PedidosTipo.Balcao, "B 5060");
                _db.Ok(servico.AtualizarTaxasDescontos(balcao.CODIGO, new TaxaDesconto { PercentualTaxaServico = 10m }));
                _db.Ok(servico.CalcularTotaisPedido(balcao.CODIGO));
                // The counter order's items still total 70.00, but the fee stays 0.00 and the
                // stored percentage stays null, even though 10% was asked for.
                Assert.Equal("70.00|0.00", _db.Sql("SELECT VALORTOTALITENS || '|' || TOTALSERVICO FROM PEDIDOS WHERE CODIGO = @p0", balcao.CODIGO));
                Assert.Equal(DBNull.Value, Campo(balcao.CODIGO, "PERCENTUALTAXASERVICO"));

                var fechado = PedidoComItens(servico, 5061, "Mesa 5061");
                var excluido = PedidoComItens(servico, 5062, "Mesa 5062");
                _db.Sql("UPDATE PEDIDOS SET DATAFECHAMENTO = CURRENT_TIMESTAMP WHERE CODIGO = @p0", fechado.CODIGO);
                _db.Sql("UPDATE PEDIDOS SET DATADELETE = CURRENT_TIMESTAMP WHERE CODIGO = @p0", excluido.CODIGO);
                // A new service from the same factory reads the closed and deleted flags just
                // written by SQL.
                var outro = Servico(fabrica);
                // Totals of a closed order fail with an exception whose message mentions
                // "finalizado".
                Assert.Contains("finalizado", outro.CalcularTotaisPedido(fechado.CODIGO).Exception.Message);
                Assert.False(outro.AtualizarTaxasDescontos(excluido.CODIGO, new TaxaDesconto()).Success);
                // For a deleted order the value calculation succeeds but returns zero items and
                // zero to pay, while updating rates and the partial fee fail.
                var zerado = _db.Ok(outro.CalcularAplicarValoresPedido(excluido.CODIGO)).Model;
                Assert.Equal(0m, zerado.ValorTotalPagar + zerado.ValorTotalItens);
                Assert.False(outro.CalcularTaxaServicoParcial(excluido.CODIGO, 10m).Success);
                Assert.False(outro.CalcularAplicarValoresPedido(-5060).Success);
                // An unknown order code, a people count of 0 and unknown totals are all rejected.
                Assert.False(outro.CalcularAplicarValoresPedido(mesa.CODIGO, 0).Success);
                Assert.False(outro.SelecionarTotaisPedido(-5060).Success);
            }
        }

        /// <summary>A delivery order with its DELIVERY row.</summary>
        private int Delivery(string nome, string status, int tipoEntrega = 1, int origem = 1) 
        {
            // A delivery-tagged order with number 0 and the given origin.
            var pedido = _db.Inserir("INSERT INTO PEDIDOS (NUMERO, DATAABERTURA, NOME, TAG, QUANTIDADEPESSOAS, CODIGOPEDIDOORIGEM, CONTASOLICITADA, IMPRESSAOSOLICITADA) " +
                "VALUES (0, CURRENT_TIMESTAMP, @p0, 'D', 1, @p1, 'N', 'N')", nome, origem);
            // The DELIVERY row is added only when a status is given, so a null status makes an
            // order with no delivery data.
            if (status != null)
                _db.Sql("INSERT INTO DELIVERY (CODIGOPEDIDO, NOME, STATUS, CODIGOTIPOENTREGA, AGENDADO) VALUES (@p0, @p1, @p2, @p3, 0)", pedido, nome, status, tipoEntrega);
            return pedido;
        }

        [Fact]
        public void Envia_pedido_de_entrega_para_a_fila_do_app_do_entregador()
        {
            var pedido = Delivery("Entrega 5070", "P");
            using (var fabrica = _db.Fabrica())
            {
                // With the courier app on, a pending delivery yields one app message and no
                // online-order message.
                _db.Ok(Servico(fabrica, appEntregador: true).SolicitarEnvioPedidoFila(pedido));
                Assert.Equal(1, Mensagens("AppEntregador", "PedidoEnvio", pedido));
                Assert.Equal(0, Mensagens("PedidoOnline", "ALL", pedido));
            }
        }

        [Fact]
        public void Fila_so_para_status_de_envio_entrega_no_endereco_app_ativo_e_pedidos_online()
        {
            var saiu = Delivery("Entrega 5080", "E");
            var retirada = Delivery("Entrega 5081", "A", tipoEntrega: 2);
            // Origin 4 with status "S" is the online order here. Status "E" and pickup type 2 are
            // the cases that must not reach the app.
            var online = Delivery("Entrega 5082", "S", origem: 4);
            var semEntrega = Delivery("Entrega 5083", null);
            using (var fabrica = _db.Fabrica())
            {
                var servico = Servico(fabrica, appEntregador: true);
                _db.Ok(servico.SolicitarEnvioPedidoFila(saiu));
                _db.Ok(servico.SolicitarEnvioPedidoFila(retirada));
                _db.Ok(servico.SolicitarEnvioPedidoFila(online));
                Assert.Equal(0, Mensagens("AppEntregador", "PedidoEnvio", saiu));
                Assert.Equal(0, Mensagens("AppEntregador", "PedidoEnvio", retirada));
                Assert.Equal(1, Mensagens("AppEntregador", "PedidoEnvio", online));
                Assert.Equal(1, Mensagens("PedidoOnline", "ALL", online));
                // An order with no DELIVERY row fails with this exact message.
                Assert.Equal("Delivery não encontrado", servico.SolicitarEnvioPedidoFila(semEntrega).ErrorMessage);

                var appInativo = Servico(fabrica, appEntregador: false);
                // With the app off, the online order still gets a second online-order message, but
                // no new app message.
                _db.Ok(appInativo.SolicitarEnvioPedidoFila(online));
                Assert.Equal(1, Mensagens("AppEntregador", "PedidoEnvio", online));
                Assert.Equal(2, Mensagens("PedidoOnline", "ALL", online));
            }
        }

        [Fact]
        public void Troca_o_entregador_e_avisa_o_app()
        {
            var pedido = Delivery("Entrega 5090", "P");
            var entregador = Contato("Entregador 5090", (int)FuncoesColaborador.Entregador);
            using (var fabrica = _db.Fabrica())
            {
                // Courier changes are announced to the app only when the parameter asks for it.
                var resposta = _db.Ok(Servico(fabrica, appEntregador: true).AlterarEntregador(pedido, entregador, new AlteracaoEntregadorParam { InsereMensagemMudancaEntregador = true }));
                Assert.Empty(resposta.ErrorMessages);
                Assert.Equal(entregador, Convert.ToInt32(Campo(pedido, "CODIGOCOLABORADOR")));
                Assert.Equal(1, Mensagens("AppEntregador", "MudancaEntregador", pedido));
            }
        }

        [Fact]
        public void Entregador_invalido_ou_nulo_nao_vai_para_a_fila_e_sem_mudanca_nada_e_gravado()
        {
            var pedido = Delivery("Entrega 5095", "P");
            var garcom = Contato("Garçom 5095", (int)FuncoesColaborador.ColaboradorGarcom);
            var entregador = Contato("Entregador 5095", (int)FuncoesColaborador.Entregador);
            var mesa = _db.Inserir("INSERT INTO PEDIDOS (NUMERO, DATAABERTURA, NOME, TAG, QUANTIDADEPESSOAS, CODIGOPEDIDOORIGEM, CONTASOLICITADA, IMPRESSAOSOLICITADA) " +
                "VALUES (5095, CURRENT_TIMESTAMP, 'Mesa 5095', 'M', 1, 1, 'N', 'N')");
            var avisar = new AlteracaoEntregadorParam { InsereMensagemMudancaEntregador = true };
            using (var fabrica = _db.Fabrica())
            {
                var servico = Servico(fabrica, appEntregador: true);
                // Not a courier: the order still changes, the app is not told.
                var resposta = _db.Ok(servico.AlterarEntregador(pedido, garcom, avisar));
                // A contact without the courier role is still saved on the order. The result
                // carries one error message that names its code, and no app message is queued.
                Assert.Contains(garcom.ToString(), resposta.ErrorMessages.Single());
                Assert.Equal(garcom, Convert.ToInt32(Campo(pedido, "CODIGOCOLABORADOR")));

                // Clearing the courier with null also records one error message, empties the
                // column and sends nothing to the app.
                Assert.Single(_db.Ok(servico.AlterarEntregador(pedido, null, avisar)).ErrorMessages);
                Assert.Equal(DBNull.Value, Campo(pedido, "CODIGOCOLABORADOR"));
                Assert.Equal(0, Mensagens("AppEntregador", "MudancaEntregador", pedido));

                _db.Ok(servico.AlterarEntregador(pedido, entregador, avisar));
                // Setting the same courier again changes nothing, returns the "no update" message
                // and adds no second app message.
                var igual = _db.Ok(servico.AlterarEntregador(pedido, entregador, avisar));
                Assert.Equal(Consumer.Resources.Services.PedidoServiceRes.NenhumaAtualizacaoFoiRealizada, igual.Message);
                Assert.Equal(1, Mensagens("AppEntregador", "MudancaEntregador", pedido));

                // A table order changes courier without telling the app.
                _db.Ok(servico.AlterarEntregador(mesa, entregador, avisar));
                Assert.Equal(entregador, Convert.ToInt32(Campo(mesa, "CODIGOCOLABORADOR")));
                Assert.Equal(0, Mensagens("AppEntregador", "MudancaEntregador", mesa));
            }
        }

        [Fact]
        public void Combo_divide_o_arredondamento_e_taxa_dos_itens_segue_o_combo()
        {
            using (var fabrica = _db.Fabrica())
            {
                var servico = Servico(fabrica);
                // Builds a combo parent (product type 4, price 0, quantity 0) whose child has 3
                // units at 3.335. The `isento` flag goes on the combo product, not on the child.
                ITENSPEDIDO Combo(string nome, string isento)
                {
                    var combo = Item(servico, Produto(nome, 0m, tipo: 4, isento: isento), 0);
                    var filho = Item(servico, Produto("Item " + nome, 3.335m), 3);
                    filho.VALORUNITARIO = 3.335m;
                    filho.ITEMPEDIDOPAI = combo;
                    combo.ITENSPEDIDOFILHOS.Add(filho);
                    return combo;
                }
                var pedido = servico.CriarNovoPedido(5100, "Mesa 5100", null, null, PedidoOrigens.Desktop, 1,
                    new List<ITENSPEDIDO> { Combo("Combo 5100", "S"), Combo("Combo 5101", "N") }, 0, itensSemEstoque: new List<ItemSemEstoque>());

                // 3 x 3.335 = 10.005 -> 10.00: two units at 3.34 and one at 3.32, under the combo row.
                var pai = Convert.ToInt32(_db.Sql("SELECT CODIGO FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0 AND NOMEPRODUTO = 'Combo 5100'", pedido.CODIGO));
                // The stored combo row has item type 3 and quantity 0.
                Assert.Equal("3|0.0000", _db.Sql("SELECT CODIGOITEMPEDIDOTIPO || '|' || QUANTIDADE FROM ITENSPEDIDO WHERE CODIGO = @p0", pai));
                // The child is split into rows of type 4 ordered by code: 2 units at 3.34 and 1 at
                // 3.32, so 6.68 + 3.32 = 10.00.
                Assert.Equal("4 2.0000 3.34;4 1.0000 3.32", _db.Sql("SELECT LIST(CODIGOITEMPEDIDOTIPO || ' ' || QUANTIDADE || ' ' || VALORUNITARIO, ';') FROM " +
                    "(SELECT * FROM ITENSPEDIDO WHERE CODIGOPAI = @p0 ORDER BY CODIGO)", pai));

                // Combo items take the service fee only when the combo itself is not exempt.
                _db.Ok(servico.CalcularTotaisPedido(pedido.CODIGO));
                // Two combos of 10.00 each give 20.00 of items. Only the non-exempt combo's 10.00
                // is taxed at 10%, giving 1.00.
                Assert.Equal("20.00|1.00", _db.Sql("SELECT VALORTOTALITENS || '|' || TOTALSERVICO FROM PEDIDOS WHERE CODIGO = @p0", pedido.CODIGO));
            }
        }
    }
}
