/*
 * Exercises the sales hub against a shared database. Each test opens orders through a hub taken
 * from a factory that is disposed at the end of a using block. It posts items built as structures,
 * then reads the stored ITENSPEDIDO and PEDIDOS rows back with raw SQL to check quantities and
 * totals. The helpers seed products straight into the tables, build a structure the way the sales
 * screen does, and post it with recalculation turned on, so every assertion on VALORTOTALITENS
 * sees totals already updated. Numbers such as 3010 or 3050 in names and table numbers keep each
 * test's rows apart from those of the other tests sharing the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVONO.Common;
using Consumer.Common.Db;
using Consumer.Common.Misc.Sequences;
using Consumer.Services.V20;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;
using Xunit;

namespace Consumer.Services.Tests
{
    /// <summary>Opening orders and adding, changing, cancelling and moving their items (sizes, flavours, combos, wizard answers).</summary>
    [Collection(ServicosCollection.Name)]
    public class PedidosItensTests
    {
        /// <summary>
        /// The fixture is shared by every test class in the same xUnit collection, so rows written
        /// by one test stay visible to the others, and the tests in a collection do not run in
        /// parallel.
        /// </summary>
        private readonly ServicosFixture _db;
        public PedidosItensTests(ServicosFixture db)
        {
            _db = db;
            // xUnit builds a new instance of the class for each test, so this call runs before
            // every test.
            _db.IniciarComoPdv();
        }

        /// <summary>A plain product with its one detail; returns the detail code.</summary>
        private int Produto(string nome, decimal preco, ProdutoTipos tipo = ProdutoTipos.ProdutoComum)
        {
            // Each call also inserts a fresh UNIDADECOMERCIALIZACAO row, evaluated as the last
            // argument, so every product gets a unit of its own. The cost price is fixed at 1, and
            // stock starts at zero and uncontrolled.
            var produto = _db.Inserir("INSERT INTO PRODUTOS (NOME, PRECOVENDA, PRECOCUSTO, CODIGOPRODUTOTIPO, CODIGOETIQUETA, ESTOQUEMINIMO, ESTOQUEATUAL, " +
                "ESTOQUECONTROLADO, DESCONTINUADO, ITEMCOZINHA, ISENTOTAXASERVICO, CODIGOUNIDADECOMERCIAL) VALUES (@p0, @p1, 1, @p2, 0, 0, 0, 'N', 'N', 'S', 'N', @p3)",
                nome, preco, (int)tipo, _db.Inserir("INSERT INTO UNIDADECOMERCIALIZACAO (SIGLA, DESCRICAO) VALUES ('un', 'Unidade')"));
            // Returns the PRODUTODETALHE code rather than the product code, because structures and
            // items are built from a detail. The detail repeats the sale price that the structure
            // is priced at.
            return _db.Inserir("INSERT INTO PRODUTODETALHE (CODIGOPRODUTO, PRECOVENDA, PRECOCUSTO, DATAINSERT) VALUES (@p0, @p1, 1, CURRENT_TIMESTAMP)", produto, preco);
        }

        private object Coluna(string coluna, string tabela, int codigo) => _db.Sql($"SELECT {coluna} FROM {tabela} WHERE CODIGO = @p0", codigo);

        /// <summary>
        /// Every new order is for two people and user 1. The number is left null for counter and
        /// delivery orders, which get a stored number of their own.
        /// </summary>
        private static NovoPedidoParam Novo(PedidosTipo tipo, int? numero = null) =>
            new NovoPedidoParam { Tipo = tipo, NumeroMesaComanda = numero, QtdPessoas = 2, Origem = PedidoOrigens.Desktop, Tag = "D", CodigoUsuario = 1 };

        /// <summary>
        /// AtualizarValores and CalculaValorItem make AdicionarItem recalculate item and order
        /// totals, which the tests read right after posting.
        /// </summary>
        private static NovoItemParam Lancamento() =>
            new NovoItemParam { AtualizarValores = true, CalculaValorItem = true, Origem = PedidoOrigens.Desktop, Valor = new ValorEstruturaParam(), CodigoUsuario = 1 };

        /// <summary>The structure of a product, priced and totalled as the sales screen builds it.</summary>
        private static ItemEstruturaModel Estrutura(IVendaHubService hub, int detalhe, decimal qtd) =>
            hub.CriarNovaEstrutura(new CriarEstruturaItemParam { CodigoProdutoDetalhe = detalhe, Quantidade = qtd, Origem = PedidoOrigens.Desktop, Valor = new ValorEstruturaParam(), CalcularTotais = true }).Model;

        /// <summary>
        /// Single throws unless AdicionarItem returned exactly one code, so this helper only fits a
        /// structure that posts a single main item.
        /// </summary>
        private int Lancar(IVendaHubService hub, int codPedido, int detalhe, decimal qtd) =>
            _db.Ok(hub.AdicionarItem(codPedido, Lancamento(), Estrutura(hub, detalhe, qtd))).Model.Single();

        /// <summary>
        /// Convert.ToDecimal throws on DBNull.Value, so the column read must hold a value.
        /// </summary>
        private decimal Valor(string coluna, string tabela, int codigo) => Convert.ToDecimal(Coluna(coluna, tabela, codigo));

        [Fact]
        public void Abre_pedidos_de_mesa_balcao_e_delivery()
        {
            // Each test takes its own factory and disposes it when the block ends, and every
            // service it uses comes from that factory.
            using (var fabrica = _db.Fabrica())
            {
                var hub = fabrica.CriarVendaHubService();
                var mesa = _db.Ok(hub.Criar(Novo(PedidosTipo.Mesa, 3002))).Model;
                var balcao = _db.Ok(hub.Criar(Novo(PedidosTipo.Balcao))).Model;
                var delivery = _db.Ok(hub.Criar(Novo(PedidosTipo.Delivery))).Model;

                Assert.Equal(3002, Convert.ToInt32(Coluna("NUMERO", "PEDIDOS", mesa)));
                // A counter order is stored with number -1 and a delivery order with 0, and only
                // the delivery order gets a row in DELIVERY.
                Assert.Equal(-1, Convert.ToInt32(Coluna("NUMERO", "PEDIDOS", balcao)));
                Assert.Equal(0, Convert.ToInt32(Coluna("NUMERO", "PEDIDOS", delivery)));
                Assert.Equal(2, Convert.ToInt32(Coluna("QUANTIDADEPESSOAS", "PEDIDOS", mesa)));
                Assert.Equal(1, Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM DELIVERY WHERE CODIGOPEDIDO = @p0", delivery)));
                Assert.Equal(0, Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM DELIVERY WHERE CODIGOPEDIDO = @p0", mesa)));
                Assert.Equal(PedidosTipo.Mesa, _db.Ok(hub.Selecionar(mesa)).Model.TipoEnum);
                // Once opened, table 3002 is reported as not available.
                Assert.False(_db.Ok(hub.VerificarMesaComandaDisponivel(3002)).Model);

                // The same table cannot be opened twice.
                Assert.False(hub.Criar(Novo(PedidosTipo.Mesa, 3002)).Success);
                // Exactly one stored order carries number 3002, so the refused second opening
                // wrote nothing.
                Assert.Equal(1, Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM PEDIDOS WHERE NUMERO = 3002")));
            }
        }

        [Fact]
        public void Lista_a_mesa_juntada_com_o_proprio_numero()
        {
            using (var fabrica = _db.Fabrica())
            {
                var hub = fabrica.CriarVendaHubService();
                var codPedido = _db.Ok(hub.Criar(Novo(PedidosTipo.Mesa, 3091))).Model;
                // The extra PEDIDOMESAS row makes table 3092 part of the order opened on 3091.
                _db.Sql("INSERT INTO PEDIDOMESAS (CODIGOPEDIDO, NUMERO) VALUES (@p0, 3092)", codPedido);
                // NUMEROFICHAS is raised to 3092, and the cached order settings are reloaded with
                // GetPedidoConfig(true) so the hub sees the new value.
                _db.Sql("UPDATE CONFIG SET NUMEROFICHAS = 3092");
                ConfiguracaoFlyweight.GetPedidoConfig(true);
                try
                {
                    // The joined table is listed under its own number 3092 but with the code of
                    // the order opened on 3091.
                    var juntada = _db.Ok(hub.ListarMesas(3092)).Model.MesasAbertas.Single();
                    Assert.Equal((codPedido, 3092), (juntada.CodigoPedido, juntada.Numero.Value));
                }
                finally
                {
                    // Clearing the setting and reloading the cache in finally puts later tests
                    // back on the default, even when an assertion above fails.
                    _db.Sql("UPDATE CONFIG SET NUMEROFICHAS = NULL");
                    ConfiguracaoFlyweight.GetPedidoConfig(true);
                }
            }
        }

        [Fact]
        public void Lanca_produto_com_complemento()
        {
            var lanche = Produto("Lanche 3010", 20m);
            var bacon = Produto("Bacon 3010", 3m, ProdutoTipos.Complemento);
            using (var fabrica = _db.Fabrica())
            {
                var hub = fabrica.CriarVendaHubService();
                var codPedido = _db.Ok(hub.Criar(Novo(PedidosTipo.Mesa, 3010))).Model;
                // Quantity 2 of a 20.00 sandwich gives VALORITEM 2 × 20 = 40.
                var estrutura = Estrutura(hub, lanche, 2);
                // The bacon comes from CriarItem and hangs off the main item as a complement. Its
                // total, 3.00 × 1 × 2 = 6.00, follows the sandwich quantity.
                estrutura.Principal.Complementos.Add(_db.Ok(hub.CriarItem(new CriarItemParam { CodigoProdutoDetalhe = bacon, Quantidade = 1, Valor = new ValorEstruturaParam() })).Model);
                var codItem = _db.Ok(hub.AdicionarItem(codPedido, Lancamento(), estrutura)).Model.Single();

                // The complement is the only child of the sandwich, so a single-row select through
                // CODIGOPAI finds it.
                var codComplemento = Convert.ToInt32(_db.Sql("SELECT CODIGO FROM ITENSPEDIDO WHERE CODIGOPAI = @p0", codItem));
                Assert.Equal((int)PedidoItemTipos.Complemento, Convert.ToInt32(Coluna("CODIGOITEMPEDIDOTIPO", "ITENSPEDIDO", codComplemento)));
                Assert.Equal(1m, Valor("QUANTIDADE", "ITENSPEDIDO", codComplemento)); // one for each sandwich
                Assert.Equal(6m, Valor("VALORTOTAL", "ITENSPEDIDO", codComplemento));
                Assert.Equal(40m, Valor("VALORITEM", "ITENSPEDIDO", codItem));
                Assert.Equal(6m, Valor("VALORCOMPLEMENTO", "ITENSPEDIDO", codItem));
                // 46 = 40 of item value plus 6 of complement value.
                Assert.Equal(46m, Valor("VALORTOTAL", "ITENSPEDIDO", codItem));
                Assert.Equal(46m, Valor("VALORTOTALITENS", "PEDIDOS", codPedido)); // the complement is counted once
            }
        }

        [Fact]
        public void Altera_quantidade_e_cancela_itens()
        {
            var cerveja = Produto("Cerveja 3020", 9m);
            var porcao = Produto("Porcao 3020", 30m);
            using (var fabrica = _db.Fabrica())
            {
                var hub = fabrica.CriarVendaHubService();
                var codPedido = _db.Ok(hub.Criar(Novo(PedidosTipo.Mesa, 3020))).Model;
                // Beer at 9.00 and a portion at 30.00, one of each, so the order starts at 39.00.
                var codCerveja = Lancar(hub, codPedido, cerveja, 1);
                var codPorcao = Lancar(hub, codPedido, porcao, 1);

                // Changing the quantity does not edit the row. The original gets DATADELETE, and a
                // new row that points back through CODIGOITEMORIGEM takes its place; the new row's
                // code is returned.
                var novo = _db.Ok(hub.AlterarQuantidadeItem(codCerveja, new VendaAlteracaoQuantidadeItemParam { NovaQuantidade = 3, Origem = PedidoOrigens.Desktop, CodigoUsuarioAdmin = 1 })).Model;
                _db.Ok(hub.AtualizarValorItem(novo)); // the replacement keeps the stored values until recalculated
                Assert.NotEqual(DBNull.Value, Coluna("DATADELETE", "ITENSPEDIDO", codCerveja));
                Assert.Equal(codCerveja, Convert.ToInt32(Coluna("CODIGOITEMORIGEM", "ITENSPEDIDO", novo)));
                Assert.Equal(3m, Valor("QUANTIDADE", "ITENSPEDIDO", novo));
                // 3 × 9 + 30 = 57.
                Assert.Equal(57m, Valor("VALORTOTALITENS", "PEDIDOS", codPedido));

                // With false, the delta call lowers the quantity by one, from 3 to 2, and the
                // resulting row's code comes back as NovoCodigo.
                var delta = _db.Ok(hub.AlterarQuantidadeItemDelta(novo, false, new VendaAlteracaoQuantidadeItemParam { Origem = PedidoOrigens.Desktop, CodigoUsuarioAdmin = 1 })).Model;
                _db.Ok(hub.AtualizarValorItem(delta.NovoCodigo));
                Assert.Equal(2m, Valor("QUANTIDADE", "ITENSPEDIDO", delta.NovoCodigo));
                // 2 × 9 + 30 = 48.
                Assert.Equal(48m, Valor("VALORTOTALITENS", "PEDIDOS", codPedido));

                // Cancelling with a reason and an admin user marks the portion deleted. The total
                // drops to 2 × 9 = 18, and only the latest beer row is left among the main items.
                _db.Ok(hub.ExcluirItem(codPorcao, new VendaExclusaoItemParam { Motivo = "Desistiu", CodigoUsuarioAdmin = 1 }));
                Assert.NotEqual(DBNull.Value, Coluna("DATADELETE", "ITENSPEDIDO", codPorcao));
                Assert.Equal(18m, Valor("VALORTOTALITENS", "PEDIDOS", codPedido));
                Assert.Equal(new[] { delta.NovoCodigo }, _db.Ok(hub.SelecionarItensPrincipais(codPedido)).Model.ToArray());
            }
        }

        [Fact]
        public void Copia_item_para_outra_mesa_e_junta_mesas()
        {
            var agua = Produto("Agua 3030", 4m);
            using (var fabrica = _db.Fabrica())
            {
                var hub = fabrica.CriarVendaHubService();
                var origem = _db.Ok(hub.Criar(Novo(PedidosTipo.Mesa, 3030))).Model;
                var destino = _db.Ok(hub.Criar(Novo(PedidosTipo.Mesa, 3031))).Model;
                // Two waters at 4.00 put 8.00 on the source table.
                var codItem = Lancar(hub, origem, agua, 2);

                // The copy goes to the destination with quantity 3, so 3 × 4 = 12 there, while the
                // source keeps its 8.
                var copia = _db.Ok(hub.CopiarItem(codItem, new CopiarItemParam { CodigoPedidoDestino = destino, NovaQuantidade = 3, RecalcularPedido = true, Origem = PedidoOrigens.Desktop, Valor = new ValorEstruturaParam(), CodigoUsuario = 1 })).Model.Single();
                Assert.Equal(destino, Convert.ToInt32(Coluna("CODIGOPEDIDO", "ITENSPEDIDO", copia)));
                Assert.Equal(12m, Valor("VALORTOTALITENS", "PEDIDOS", destino));
                Assert.Equal(8m, Valor("VALORTOTALITENS", "PEDIDOS", origem));

                // Joining moves the items of table 3030 onto table 3031 (copied there, cancelled at the source).
                var juncao = new JuncaoParam { CodigosPedidoOrigem = new[] { origem }, CodigoUsuario = 1, ExcluirPedidoOrigem = true, NumeroFichas = 3499 };
                Assert.False(hub.JuntarPedidos(3500, juncao).Success); // beyond the tables in use
                // Joining into 3031 returns the destination order's code. The source order and its
                // original item row both get DATADELETE.
                Assert.Equal(destino, _db.Ok(hub.JuntarPedidos(3031, juncao)).Model);
                Assert.NotEqual(DBNull.Value, Coluna("DATADELETE", "PEDIDOS", origem));
                Assert.NotEqual(DBNull.Value, Coluna("DATADELETE", "ITENSPEDIDO", codItem));
                // The moved row carries JUNCAOMESA = 'S' and keeps quantity 2, so the destination
                // now holds 12 + 8 = 20.
                Assert.Equal(2m, Convert.ToDecimal(_db.Sql("SELECT QUANTIDADE FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0 AND JUNCAOMESA = 'S' AND DATADELETE IS NULL", destino)));
                Assert.Equal(20m, Valor("VALORTOTALITENS", "PEDIDOS", destino));
            }
        }
    
        [Fact]
        public void Lanca_pizza_de_dois_sabores()
        {
            var calabresa = Produto("Calabresa 3040", 40m, ProdutoTipos.ProdutoTamanho);
            var marguerita = Produto("Marguerita 3040", 50m, ProdutoTipos.ProdutoTamanho);
            using (var fabrica = _db.Fabrica())
            {
                var hub = fabrica.CriarVendaHubService();
                var codPedido = _db.Ok(hub.Criar(Novo(PedidosTipo.Balcao))).Model;
                // CriarEstruturaTamanho builds a single TamanhoPersonalizado main item of quantity
                // 1. Its name is made from NomeProdutoPersonalizado, Tamanho and the flavour
                // count.
                var estrutura = _db.Ok(hub.CriarEstruturaTamanho(null, new CriacaoEstruturaTamanhoParam
                {
                    SaborPrincipal = new ProdutoDetalheVendaViewModel { Codigo = calabresa, Nome = "Calabresa", NomeProdutoPersonalizado = "Pizza", Tamanho = "G" },
                    SaboresSelecionados = new List<IProdutoDetalheVendaInfo> { new ProdutoDetalheVendaViewModel { Codigo = marguerita, Nome = "Marguerita" } },
                    Origem = PedidoOrigens.Desktop, Valor = new ValorEstruturaParam()
                })).Model;
                Assert.Equal(PedidoItemTipos.TamanhoPersonalizado, estrutura.Principal.Item.TipoItem);
                Assert.Equal("Pizza G - 2 Sabores", estrutura.Principal.Item.NomeProduto);
                Assert.Equal(1m, estrutura.Principal.Item.Quantidade);
                var codItem = _db.Ok(hub.AdicionarItem(codPedido, Lancamento(), estrutura)).Model.Single();

                // Each flavour is stored as a Pizza child of quantity 0.5, named with a 1/2
                // prefix.
                var partes = Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM ITENSPEDIDO WHERE CODIGOPAI = @p0 AND QUANTIDADE = 0.5 AND CODIGOITEMPEDIDOTIPO = @p1", codItem, (int)PedidoItemTipos.Pizza));
                Assert.Equal(2, partes);
                Assert.Equal("1/2 Marguerita", _db.Sql("SELECT NOMEPRODUTO FROM ITENSPEDIDO WHERE CODIGOPAI = @p0 AND CODIGOPRODUTODETALHE = @p1", codItem, marguerita));
                Assert.Equal(45m, Valor("VALORTOTAL", "ITENSPEDIDO", codItem)); // half of each flavour
                // 0.5 × 40 + 0.5 × 50 = 45, and the order total equals the pizza's.
                Assert.Equal(45m, Valor("VALORTOTALITENS", "PEDIDOS", codPedido));
            }
        }

        [Fact]
        public void Lanca_combo_com_os_itens_escolhidos()
        {
            var combo = Produto("Combo 3050", 30m, ProdutoTipos.Combo);
            var burger = Produto("Burger 3050", 25m);
            var refri = Produto("Refri 3050", 6m);
            using (var fabrica = _db.Fabrica())
            {
                var hub = fabrica.CriarVendaHubService();
                var codPedido = _db.Ok(hub.Criar(Novo(PedidosTipo.Mesa, 3050))).Model;
                // Priced by its detail, the combo's main item comes back typed Combo, with no
                // children yet.
                var estrutura = Estrutura(hub, combo, 1);
                Assert.Equal(PedidoItemTipos.Combo, estrutura.Principal.Item.TipoItem);
                // 10.00 over 3 drinks does not split evenly: 2 at 3.33 and 1 at 3.34.
                var filhos = _db.Ok(hub.CriarFilhosCombo(new List<ComboItemInfo>
                {
                    new ComboItemInfo { CodigoProdutoDetalhe = burger, NomeProdutoDetalhe = "Burger", Quantidade = 1, PrecoNoCombo = 20m },
                    new ComboItemInfo { CodigoProdutoDetalhe = refri, NomeProdutoDetalhe = "Refri", Quantidade = 3, PrecoNoCombo = 10m },
                })).Model;
                // The burger keeps its 20.00, and the three drinks come back as two children, so
                // the prices add up to 20 + 3.33 + 3.34 on the unit values shown, with the
                // quantities carrying the drinks to 10.00.
                Assert.Equal(new[] { 20m, 3.33m, 3.34m }, filhos.Select(f => f.Item.ValorUnitario.Value).ToArray());
                // The structure's Filhos list is replaced before posting, so the children stored
                // are only those returned by CriarFilhosCombo.
                estrutura.Filhos = new SequenceList32<ItemGrupoModel>();
                foreach (var filho in filhos) estrutura.Filhos.Add(filho);
                var codItem = _db.Ok(hub.AdicionarItem(codPedido, Lancamento(), estrutura)).Model.Single();

                // Three child rows: the burger and the two drink parts.
                Assert.Equal(3, Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM ITENSPEDIDO WHERE CODIGOPAI = @p0", codItem)));
                Assert.Equal(0m, Valor("VALORITEM", "ITENSPEDIDO", codItem)); // the price lies in the parts
                // VALORFILHO holds the children's sum, 20 + 10 = 30, which is also the order
                // total.
                Assert.Equal(30m, Valor("VALORFILHO", "ITENSPEDIDO", codItem));
                Assert.Equal(30m, Valor("VALORTOTALITENS", "PEDIDOS", codPedido));
            }
        }

        [Fact]
        public void Guarda_a_resposta_do_wizard_do_item()
        {
            var prato = Produto("Prato 3060", 35m);
            var arroz = Produto("Arroz 3060", 0m, ProdutoTipos.Complemento);
            // The question needs exactly one answer. The option below offers the rice complement
            // at a quantity from 0 to 1.
            var pergunta = _db.Inserir("INSERT INTO WIZARDPERGUNTAS (DESCRICAO, QTDRESPOSTASMIN, QTDRESPOSTASMAX, QTDITENSMIN, QTDITENSMAX, DATAINSERT) VALUES ('Acompanhamento 3060', 1, 1, 0, 1, CURRENT_TIMESTAMP)");
            var opcao = _db.Inserir("INSERT INTO WIZARDOPCOES (CODIGOWIZARDPERGUNTA, CODIGOPRODUTODETALHE, QTDMIN, QTDMAX, MULTIPLODE, DESCRICAO, DATAINSERT) " +
                "VALUES (@p0, @p1, 0, 1, 1, 'Arroz', CURRENT_TIMESTAMP)", pergunta, arroz);
            using (var fabrica = _db.Fabrica())
            {
                var hub = fabrica.CriarVendaHubService();
                var codPedido = _db.Ok(hub.Criar(Novo(PedidosTipo.Mesa, 3060))).Model;
                var estrutura = Estrutura(hub, prato, 1);
                var resposta = _db.Ok(hub.CriarItem(new CriarItemParam { CodigoProdutoDetalhe = arroz, Quantidade = 1, Valor = new ValorEstruturaParam() })).Model;
                // Setting CodigoOpcaoWizardSelecionada ties the complement to the chosen option,
                // and the link is recorded in ITEMPEDIDOWIZARDOPCAO against the child row.
                resposta.CodigoOpcaoWizardSelecionada = opcao;
                estrutura.Principal.Complementos.Add(resposta);
                var codItem = _db.Ok(hub.AdicionarItem(codPedido, Lancamento(), estrutura)).Model.Single();

                var codResposta = Convert.ToInt32(_db.Sql("SELECT CODIGO FROM ITENSPEDIDO WHERE CODIGOPAI = @p0", codItem));
                Assert.Equal(opcao, Convert.ToInt32(_db.Sql("SELECT CODIGOWIZARDOPCAO FROM ITEMPEDIDOWIZARDOPCAO WHERE CODIGOITEMPEDIDO = @p0", codResposta)));
                // Reading the answers back from the main item gives the question and product
                // detail behind the chosen option.
                var escolhida = _db.Ok(hub.SelecionarRespostasItemEdicao(codItem)).Model.Single(r => r.CodigoOpcao == opcao);
                Assert.Equal(pergunta, escolhida.CodigoPergunta);
                Assert.Equal(arroz, escolhida.CodigoProdutoDetalhe);
            }
        }
    
        [Fact]
        public void Recusa_lancamentos_invalidos_e_em_pedido_fechado()
        {
            var pao = Produto("Pao 3070", 2m);
            using (var fabrica = _db.Fabrica())
            {
                var hub = fabrica.CriarVendaHubService();
                var codPedido = _db.Ok(hub.Criar(Novo(PedidosTipo.Mesa, 3070))).Model;
                var codItem = Lancar(hub, codPedido, pao, 1);

                // A structure without a product detail is refused with a message that starts with
                // this text, and an unknown detail code is refused as well.
                Assert.StartsWith("Identificado do produto", hub.CriarNovaEstrutura(new CriarEstruturaItemParam { Quantidade = 1, Valor = new ValorEstruturaParam() }).Message);
                Assert.False(hub.CriarNovaEstrutura(new CriarEstruturaItemParam { CodigoProdutoDetalhe = -3070, Quantidade = 1, Valor = new ValorEstruturaParam() }).Success);
                // Copying with a new quantity of 0 fails.
                Assert.False(hub.CopiarItem(codItem, new CopiarItemParam { CodigoPedidoDestino = codPedido, NovaQuantidade = 0, Valor = new ValorEstruturaParam() }).Success);

                // Once the order is closed, nothing more is added, changed or cancelled.
                _db.Sql("UPDATE PEDIDOS SET DATAFECHAMENTO = CURRENT_TIMESTAMP WHERE CODIGO = @p0", codPedido);
                // The order was closed by writing DATAFECHAMENTO directly. Building the structure
                // still works; only posting it is refused.
                Assert.False(hub.AdicionarItem(codPedido, Lancamento(), Estrutura(hub, pao, 1)).Success);
                Assert.False(hub.AlterarQuantidadeItem(codItem, new VendaAlteracaoQuantidadeItemParam { NovaQuantidade = 2, Origem = PedidoOrigens.Desktop }).Success);
                Assert.False(hub.ExcluirItem(codItem, new VendaExclusaoItemParam { Motivo = "Fechado" }).Success);
                // One live item and a total of 2.00 remain, so none of the refused calls wrote
                // anything.
                Assert.Equal(1, Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM ITENSPEDIDO WHERE CODIGOPEDIDO = @p0 AND DATADELETE IS NULL", codPedido)));
                Assert.Equal(2m, Valor("VALORTOTALITENS", "PEDIDOS", codPedido));
            }
        }
    }
}
