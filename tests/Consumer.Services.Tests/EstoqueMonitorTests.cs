/*
 * Builds catalogue rows straight in the tables, then drives the stock, order hub, preparation
 * monitor, printing and other factory services, and checks the tables afterwards. The constructor
 * runs IniciarComoPdv on the fixture before each test. Variante is the common setup. Its inserts
 * run innermost first: a unit of sale, a product with that unit and the optional kitchen, then the
 * product's variant. It returns the variant code that stock entries and order items use.
 */
using System;
using System.Linq;
using CALVONO.Common;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.ServiceAbstractions.Services.Produtos.EstoqueModels;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;
using Xunit;

namespace Consumer.Services.Tests
{
    /// <summary>
    /// Stock in of a variant, the preparation monitor clearing a kitchen, the kitchens' printers, the
    /// services the factory hands out called through their interfaces, and a save after a refused one.
    /// </summary>
    [Collection(ServicosCollection.Name)]
    public class EstoqueMonitorTests
    {
        private readonly ServicosFixture _db;
        public EstoqueMonitorTests(ServicosFixture db)
        {
            _db = db;
            _db.IniciarComoPdv();
        }

        /// <summary>A product of the kitchen with its one variant; returns the variant's code.</summary>
        private int Variante(string nome, int? cozinha = null, bool estoqueControlado = false) =>
            _db.Inserir("INSERT INTO PRODUTODETALHE (CODIGOPRODUTO, PRECOVENDA, PRECOCUSTO, ESTOQUEATUAL, ESTOQUECONTROLADO, DATAINSERT) VALUES (@p0, 10, 1, 0, @p1, CURRENT_TIMESTAMP)",
                _db.Inserir("INSERT INTO PRODUTOS (NOME, PRECOVENDA, PRECOCUSTO, CODIGOPRODUTOTIPO, CODIGOETIQUETA, ESTOQUEMINIMO, ESTOQUEATUAL, ESTOQUECONTROLADO, DESCONTINUADO, " +
                    "ITEMCOZINHA, ISENTOTAXASERVICO, CODIGOUNIDADECOMERCIAL, CODIGOCOZINHA) VALUES (@p0, 10, 1, @p1, 0, 0, 0, 'N', 'N', 'S', 'N', @p2, @p3)",
                    nome, (int)ProdutoTipos.ProdutoComum, _db.Inserir("INSERT INTO UNIDADECOMERCIALIZACAO (SIGLA, DESCRICAO) VALUES ('un', 'Unidade')"), cozinha),
                estoqueControlado ? 1 : 0);

        [Fact]
        public void Entrada_de_estoque_aumenta_o_saldo_da_variante()
        {
            // estoqueControlado sets ESTOQUECONTROLADO to 1 on the variant, whose ESTOQUEATUAL
            // starts at 0.
            var detalhe = Variante("Refri 9101", estoqueControlado: true);
            var usuario = _db.Usuario("estoque9101");
            using (var fabrica = _db.Fabrica())
            {
                var estoque = fabrica.CriarEstoqueService(null);
                // Entries of 12 and then 3 take the balance from 0 to 15; the second entry omits
                // the optional observation.
                _db.Ok(estoque.LancarEntrada(new LancamentoEstoqueEntradaParam { CodigoProdutoDetalhe = detalhe, Quantidade = 12m, Observacao = "Compra 9101", CodigoUsuario = usuario }));
                _db.Ok(estoque.LancarEntrada(new LancamentoEstoqueEntradaParam { CodigoProdutoDetalhe = detalhe, Quantidade = 3m, CodigoUsuario = usuario }));
                // -9101 matches no variant, so the entry is refused, and the balance checked below
                // stays at 15.
                Assert.False(estoque.LancarEntrada(new LancamentoEstoqueEntradaParam { CodigoProdutoDetalhe = -9101, Quantidade = 1m }).Success);
            }

            Assert.Equal(15m, Convert.ToDecimal(_db.Sql("SELECT ESTOQUEATUAL FROM PRODUTODETALHE WHERE CODIGO = @p0", detalhe)));
            // ORDER BY CODIGO ROWS 1 takes the first movement: type E, quantity 12, balance 0
            // before and 12 after, with its observation. The quantities appear with four decimal
            // places in the concatenated text.
            Assert.Equal("E|12.0000|0.0000|12.0000|Compra 9101", _db.Sql(
                "SELECT TIPO || '|' || QTD || '|' || QTDINICIAL || '|' || QTDFINAL || '|' || OBSERVACAO FROM ESTOQUEMOVIMENTACAO WHERE CODIGOPRODUTODETALHE = @p0 AND CODIGOUSUARIO = @p1 ORDER BY CODIGO ROWS 1", detalhe, usuario));
        }

        [Fact]
        public void Monitor_de_preparo_limpa_os_itens_da_cozinha()
        {
            var cozinha = _db.Inserir("INSERT INTO COZINHAS (DESCRICAO) VALUES ('Chapa 9102')");
            // Only the sandwich gets the kitchen; the juice has none, so it must come out of the
            // clearing untouched.
            var lanche = Variante("Lanche 9102", cozinha);
            var suco = Variante("Suco 9102");
            using (var fabrica = _db.Fabrica())
            {
                var hub = fabrica.CriarVendaHubService();
                var pedido = _db.Ok(hub.Criar(new NovoPedidoParam { Tipo = PedidosTipo.Balcao, QtdPessoas = 1, Origem = PedidoOrigens.Desktop, Tag = "D", CodigoUsuario = 1 })).Model;
                // Lancar builds an item structure for one unit of the variant and adds it to the
                // order. AdicionarItem returns the added item codes, and Single expects exactly
                // one.
                int Lancar(int detalhe) => _db.Ok(hub.AdicionarItem(pedido,
                    new NovoItemParam { AtualizarValores = true, CalculaValorItem = true, Origem = PedidoOrigens.Desktop, Valor = new ValorEstruturaParam(), CodigoUsuario = 1 },
                    hub.CriarNovaEstrutura(new CriarEstruturaItemParam { CodigoProdutoDetalhe = detalhe, Quantidade = 1, Origem = PedidoOrigens.Desktop, Valor = new ValorEstruturaParam(), CalcularTotais = true }).Model)).Model.Single();
                var itemCozinha = Lancar(lanche);
                var itemBar = Lancar(suco);

                _db.Ok(fabrica.CriarMonitorPreparoService(null).LimparPorCozinha(cozinha, "Limpar", 1));

                // Two letters per item, S for a stamp that is set and N for null: first the
                // produced stamp, then the delivered stamp.
                string Carimbos(int item) => Convert.ToString(_db.Sql("SELECT IIF(DATAHORAPRODUZIDO IS NULL, 'N', 'S') || IIF(DATAHORAENTREGUE IS NULL, 'N', 'S') FROM ITENSPEDIDO WHERE CODIGO = @p0", item));
                Assert.Equal("SS", Carimbos(itemCozinha));
                Assert.Equal("NN", Carimbos(itemBar));
            }
        }

        [Fact]
        public void Cozinhas_com_impressora_listam_seus_dados()
        {
            // Only this kitchen has printer, port and address filled in; the next one has a
            // description alone.
            var cozinha = _db.Inserir("INSERT INTO COZINHAS (DESCRICAO, IMPRESSORA, PORTA, IP) VALUES ('Forno 9104', 'Termica 9104', '9100', '127.0.0.1')");
            _db.Inserir("INSERT INTO COZINHAS (DESCRICAO) VALUES ('Sem impressora 9104')");
            using (var fabrica = _db.Fabrica())
            {
                var cozinhas = _db.Ok(fabrica.CriarImpressaoService(null).ListarComImpressao()).Model;
                var forno = cozinhas.Single(c => c.Codigo == cozinha);
                Assert.Equal(("Forno 9104", "Termica 9104", "9100", "127.0.0.1"), (forno.Descricao, forno.Impressora, forno.Porta, forno.IP));
                // A kitchen without printer data stays out of the list.
                Assert.DoesNotContain(cozinhas, c => c.Descricao == "Sem impressora 9104");
            }
        }

        [Fact]
        public void Servicos_da_fabrica_atendem_pela_interface()
        {
            using (var fabrica = _db.Fabrica())
            {
                var observacoes = fabrica.CriarObservacaoService(null);
                // Inserir returns the new code, and the lookup by the same description must return
                // that code.
                var codigo = _db.Ok(observacoes.Inserir("Sem cebola 9105", null)).Model;
                Assert.Equal(codigo, _db.Ok(observacoes.BuscarPorDescricao("Sem cebola 9105")).Model.Codigo);
                // In this database the CefSharp settings list is empty and catalogue sync reports
                // disabled; negative codes find no label and no sizes.
                Assert.Empty(_db.Ok(fabrica.CriarApplicationService(null).GetCefSharpSettings()).Model);
                Assert.False(_db.Ok(fabrica.CriarSincronizacaoCatalogoService(null).VerificarHabilitada()).Model);
                Assert.False(fabrica.CriarEtiquetaService(null).Selecionar(-9105).Success);
                Assert.Empty(_db.Ok(fabrica.CriarProdutoTamanhoService(null).ListarPorTipo(-9105)).Model);
            }
        }

        [Fact]
        public void Abertura_de_caixa_depois_de_forma_de_pagamento_recusada()
        {
            var usuario = _db.Usuario("caixa9103");
            using (var fabrica = _db.Fabrica())
            {
                // No description: the payment method is refused (DESCRICAO is required).
                Assert.False(fabrica.CriarFormaPagamentoService(null).Inserir(null, 1, null).Success);
                // After the refused insert, the same factory still opens a register and saves a
                // payment method that has a description.
                Assert.True(_db.AbrirCaixa(fabrica, usuario) > 0);
                Assert.True(_db.Ok(fabrica.CriarFormaPagamentoService(null).Inserir("Vale 9103", 1, null)).Model > 0);
            }
        }
    }
}
