/*
 * Exercises ConsumerContext end to end against the shared database. Tests save a graph of an order
 * with its items, delivery and payments, then read it back through navigations and through the
 * DbSet extension methods that list, filter, page and change orders, products, settings and
 * tables. Most tests write in one context and read in a new one, so the assertions see what was
 * committed rather than what the change tracker still holds. Before comparing, listings are
 * narrowed with a Where on the test's own numbers or category.
 */
using CALVONO.Common;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Data.Entity;
using System.Linq;
using Xunit;

namespace Consumer.Data.Tests
{
    /// <summary>
    /// ConsumerContext built as the services build it (new ConsumerContext(connection string)), with
    /// 010's own DbSet extensions: each test works in its own year, numbers and names, so the
    /// tests of the shared database do not see each other's rows.
    /// </summary>
    [Collection(DatabaseCollection.Name)]
    public class ContextoTests
    {
        /// <summary>
        /// The fixture is shared across the collection, so rows written here stay visible to later
        /// tests.
        /// </summary>
        private readonly DatabaseFixture _db;
        public ContextoTests(DatabaseFixture db) { _db = db; }

        private ConsumerContext Contexto() => new ConsumerContext(_db.ConnectionString);

        [Fact]
        public void Grava_pedido_com_itens_entrega_e_pagamento_e_le_pelas_navegacoes()
        {
            int codigo;
            using (var ctx = Contexto())
            {
                // Two items, 2×7.5 and 1×3.25, come to 18.25. The payment of 23.25 adds the
                // freight of 5.
                var pedido = Semente.Pedido(new DateTime(2031, 1, 10, 20, 0, 0), 0, (null, 2m, 7.5m), (null, 1m, 3.25m));
                pedido.DELIVERY = new DELIVERY { NOME = "Cliente", ENDERECO = "Rua A", FRETE = 5m };
                pedido.PAGAMENTOS = new[] { new PAGAMENTOS { VALOR = 23.25m, CODIGOCATEGORIACONTAS = 1 } };
                ctx.PEDIDOS.Add(pedido);
                // One SaveChanges inserts the order and its children, and fills the generated
                // order code into each item and the delivery, as checked below.
                ctx.SaveChanges();
                codigo = pedido.CODIGO;
                Assert.True(codigo > 0);
                Assert.All(pedido.ITENSPEDIDO, i => Assert.Equal(codigo, i.CODIGOPEDIDO));
                // The delivery is keyed by the order code, one delivery per order.
                Assert.Equal(codigo, pedido.DELIVERY.CODIGOPEDIDO);
            }

            using (var ctx = Contexto())
            {
                var lido = ctx.PEDIDOS.Include(p => p.ITENSPEDIDO).Include(p => p.DELIVERY).Single(p => p.CODIGO == codigo);
                // The items are sorted by quantity because the database returns them in no fixed
                // order.
                Assert.Equal(new[] { 2m, 1m }, lido.ITENSPEDIDO.OrderByDescending(i => i.QUANTIDADE).Select(i => i.QUANTIDADE.Value));
                Assert.Equal("Rua A", lido.DELIVERY.ENDERECO);
                Assert.Equal(23.25m, lido.ValorTotalPago());          // lazy PAGAMENTOS
                // The context hands back the same tracked order instance through the delivery's
                // back navigation.
                Assert.Same(lido, lido.DELIVERY.PEDIDOS);

                // An item update reads back the computed minutes, so it takes the typed path.
                var item = lido.ITENSPEDIDO.First();
                // The quantity change on the tracked item and the MarcarProduzido change by code
                // are both written by the single SaveChanges below.
                item.QUANTIDADE = 0.125m;
                ctx.ITENSPEDIDO.MarcarProduzido(item.CODIGO, 7);
                ctx.SaveChanges();
            }
            using (var ctx = Contexto())
            {
                // Only the item that was marked produced has DATAHORAPRODUZIDO set.
                var produzido = ctx.ITENSPEDIDO.ListarPorPedido(codigo).Single(i => i.DATAHORAPRODUZIDO != null);
                // The quantity 0.125 must come back with all three decimal places, together with
                // the collaborator 7.
                Assert.Equal((0.125m, 7), (produzido.QUANTIDADE.Value, produzido.CODIGOCOLABORADORPRODUZIDO.Value));
            }
        }

        [Fact]
        public void Altera_pedido_pelos_metodos_do_010_e_grava()
        {
            int codigo;
            using (var ctx = Contexto())
            {
                var pedido = Semente.Pedido(new DateTime(2032, 2, 1, 12, 0, 0), 132);
                ctx.PEDIDOS.Add(pedido);
                ctx.SaveChanges();
                codigo = pedido.CODIGO;
            }
            using (var ctx = Contexto())
            {
                ctx.PEDIDOS.AtualizarPedido(codigo, null, "mesa do canto", 4, ctx);
                ctx.SaveChanges();
                // The expected CONTASOLICITADA and IMPRESSAOSOLICITADA are both "S".
                ctx.PEDIDOS.SolicitarFechamentoConta(codigo, "S", ctx);   // CONFIG says print the bill too
                ctx.SaveChanges();
                // Each change is saved on its own, so each extension method's change is written
                // separately.
                ctx.PEDIDOS.AtualizarTag(codigo, "M-NV");
                ctx.SaveChanges();
            }
            using (var ctx = Contexto())
            {
                // AsNoTracking in a fresh context reads the values as stored.
                var lido = ctx.PEDIDOS.AsNoTracking().Single(p => p.CODIGO == codigo);
                Assert.Equal(("mesa do canto", 4, "S", "S", "M-NV"), (lido.NOME, lido.QUANTIDADEPESSOAS, lido.CONTASOLICITADA, lido.IMPRESSAOSOLICITADA, lido.TAG));
                // Exactly one pending update row of type "P" is expected from the changes above.
                Assert.Single(ctx.ATUALIZACAO.Listar("P"));
                // Asking for the bill neither closes nor deletes the order.
                Assert.False(ctx.PEDIDOS.IsFechado(codigo));
                Assert.False(ctx.PEDIDOS.IsExcluido(codigo));
            }
        }

        [Fact]
        public void Filtra_pedidos_por_periodo_excluidos_e_mesas_abertas()
        {
            var dia = new DateTime(2033, 3, 3);
            using (var ctx = Contexto())
            {
                var cliente = new CONTATOS { NOME = "Maria", BLOQUEARVENDAAPOSLIMITE = "S" };
                // Four orders numbered 133 to 136: open, closed, deleted, and one two days later,
                // outside the period.
                var aberto = Semente.Pedido(dia.AddHours(10), 133);
                aberto.CONTATOS = cliente;
                var fechado = Semente.Pedido(dia.AddHours(11), 134);
                fechado.DATAFECHAMENTO = dia.AddHours(12);
                var excluido = Semente.Pedido(dia.AddHours(13), 135);
                excluido.DATADELETE = dia.AddHours(14);
                var foraDoPeriodo = Semente.Pedido(dia.AddDays(2), 136);
                ctx.PEDIDOS.AddRange(new[] { aberto, fechado, excluido, foraDoPeriodo });
                ctx.SaveChanges();

                // The period listing is newest first (11h before 10h). It leaves out the deleted
                // order and the one outside the period.
                Assert.Equal(new[] { fechado.CODIGO, aberto.CODIGO },
                    ctx.PEDIDOS.ListarPeriodo(dia, dia.AddDays(1)).Select(p => p.CODIGO).ToArray());
                // The deleted order is listed only by the separate deleted-orders query.
                Assert.Equal(new[] { excluido.CODIGO },
                    ctx.PEDIDOS.ListarExcluidosPorPeriodo(dia, dia.AddDays(1)).Select(p => p.CODIGO).ToArray());
            }
            using (var ctx = Contexto())
            {
                // The numbers 133 to 136 narrow the open tables to this test's orders.
                var mesas = ctx.PEDIDOS.ListarMesasOuComandasAbertos().Where(p => p.NUMERO >= 133 && p.NUMERO <= 136).ToList();
                // 134 is closed and 135 deleted, so only 133 and 136 stay open. 136 counts even
                // though it lies outside the earlier period.
                Assert.Equal(new[] { 133, 136 }, mesas.Select(p => p.NUMERO.Value));
                Assert.Equal("Maria", mesas[0].CONTATOS.NOME);             // Include(CONTATOS)
                Assert.Contains(ctx.PEDIDOS.ListarPedidosNumerosOcupados(), p => p.NUMERO == 136);
            }
        }

        [Fact]
        public void Pagina_pedidos_do_periodo()
        {
            var dia = new DateTime(2034, 4, 4);
            using (var ctx = Contexto())
            {
                // Five orders, one at each hour from 0 to 4 on the same day.
                var pedidos = Enumerable.Range(0, 5).Select(h => Semente.Pedido(dia.AddHours(h), 0)).ToList();
                ctx.PEDIDOS.AddRange(pedidos);
                ctx.SaveChanges();

                var pagina = ctx.PEDIDOS.ListarPeriodo(dia, dia.AddDays(1)).Skip(2).Take(2).Select(p => p.CODIGO).ToList();
                // Newest first, the hours run 4,3,2,1,0. Skip(2).Take(2) gives the orders of hours
                // 2 and 1.
                Assert.Equal(new[] { pedidos[2].CODIGO, pedidos[1].CODIGO }, pagina);
                // Counting the unpaged query still gives all five.
                Assert.Equal(5, ctx.PEDIDOS.ListarPeriodo(dia, dia.AddDays(1)).Count());
            }
        }

        [Fact]
        public void Agrupa_itens_do_pedido_por_produto()
        {
            using (var ctx = Contexto())
            {
                var categoria = Semente.Categoria("Agrupar");
                var pizza = Semente.Produto(categoria, "Pizza", (int)ProdutoTipos.Simples, true, true);
                var suco = Semente.Produto(categoria, "Suco", (int)ProdutoTipos.Simples, true, true);
                ctx.PRODUTODETALHE.AddRange(new[] { pizza, suco });
                ctx.SaveChanges();
                // Pizza twice at 1×40 and juice once at 2×6.
                var pedido = Semente.Pedido(new DateTime(2035, 5, 5), 0, (pizza.CODIGO, 1m, 40m), (suco.CODIGO, 2m, 6m), (pizza.CODIGO, 1m, 40m));
                ctx.PEDIDOS.Add(pedido);
                ctx.SaveChanges();

                var porProduto = ctx.ITENSPEDIDO.ListarPorPedido(pedido.CODIGO)
                    .GroupBy(i => i.PRODUTODETALHE.PRODUTOS.NOME)
                    .Select(g => new { Nome = g.Key, Qtd = g.Sum(i => i.QUANTIDADE), Total = g.Sum(i => i.QUANTIDADE * i.VALORUNITARIO) })
                    .OrderBy(g => g.Nome).ToList();
                // Pizza: 1+1=2 units and 40+40=80. Juice: 2 units and 2×6=12.
                Assert.Equal(new[] { ("Pizza", 2m, 80m), ("Suco", 2m, 12m) }, porProduto.Select(g => (g.Nome, g.Qtd.Value, g.Total.Value)));
            }
        }

        [Fact]
        public void Lista_produtos_a_venda_por_plataforma_e_ordenacao()
        {
            using (var ctx = Contexto())
            {
                var categoria = Semente.Categoria("Venda");
                // The two flags separate the sale channels. The product with the flags false,true
                // shows up in the comanda lists, and the one with true,false in the Desktop list.
                ctx.PRODUTODETALHE.AddRange(new[]
                {
                    Semente.Produto(categoria, "B comanda", (int)ProdutoTipos.Simples, false, true),
                    Semente.Produto(categoria, "A balcao", (int)ProdutoTipos.Simples, true, false),
                    Semente.Produto(categoria, "C fora de linha", (int)ProdutoTipos.Simples, true, true, descontinuado: "S"),
                    Semente.Produto(categoria, "D insumo", (int)ProdutoTipos.Insumo, true, true),
                });
                ctx.SaveChanges();

                // These orderings are static, so they stay in force for any later test in the
                // process.
                DbSetProdutoExtensions.OrdenacaoCategorias = OpcoesOrdenacaoProduto.Descricao.GetDescription();
                DbSetProdutoExtensions.OrdenacaoProdutos = OpcoesOrdenacaoProduto.Descricao.GetDescription();
                var daCategoria = ctx.PRODUTOS.ListarTodosParaVenda().Where(p => p.CODIGOETIQUETA == categoria.CODIGO);
                // The discontinued product and the supply item are left out, and the rest are
                // sorted by description.
                Assert.Equal(new[] { "A balcao", "B comanda" }, daCategoria.Select(p => p.NOME).ToArray());
                Assert.Equal(new[] { "B comanda" }, ctx.PRODUTOS.ListarComanda().Where(p => p.CODIGOETIQUETA == categoria.CODIGO).Select(p => p.NOME).ToArray());
                // The Desktop platform filter keeps only the product flagged for it.
                Assert.Equal(new[] { "A balcao" }, ctx.PRODUTOS.ListarTodosParaVenda(PlataformaVendaProdutos.Desktop)
                    .Where(p => p.CODIGOETIQUETA == categoria.CODIGO).Select(p => p.NOME).ToArray());
                // The same comanda filter is checked on PRODUTODETALHE, reaching the category
                // through PRODUTOS.
                Assert.Equal(new[] { "B comanda" }, ctx.PRODUTODETALHE.ListarComanda()
                    .Where(d => d.PRODUTOS.CODIGOETIQUETA == categoria.CODIGO).Select(d => d.PRODUTOS.NOME).ToArray());
            }
        }

        [Fact]
        public void Grava_a_cfop_com_o_codigo_dado()
        {
            using (var ctx = Contexto())
            {
                // The code 5102 is set explicitly and is expected to be saved as given rather than
                // generated.
                ctx.CFOP.Add(new CFOP { CODIGO = 5102, DESCRICAO = "Venda de mercadoria" });
                ctx.SaveChanges();
            }
            using (var ctx = Contexto())
                Assert.Equal("5102 - Venda de mercadoria", ctx.CFOP.Single(c => c.CODIGO == 5102).CODIGODESCRICAO);
        }

        [Fact]
        public void Le_a_configuracao_e_monta_as_mesas()
        {
            using (var ctx = Contexto())
            {
                // The fixture seeds exactly one CONFIG row, so Single succeeds.
                var config = ctx.CONFIG.Single();
                Assert.Equal("Restaurante de Teste", config.NOMEESTABELECIMENTO);

                ctx.MESACOMANDABLOQUEADA.Add(new MESACOMANDABLOQUEADA { NUMERO = 2 });
                var pedido = Semente.Pedido(new DateTime(2036, 6, 6), 3);
                // Order number 3 also occupies table 4 through PEDIDOMESAS.
                pedido.PEDIDOMESAS = new[] { new PEDIDOMESAS { NUMERO = 4 } };
                ctx.PEDIDOS.Add(pedido);
                ctx.SaveChanges();

                var mesas = ctx.CONFIG.ListarMesasOuComandas(ctx.PEDIDOS, ctx.MESACOMANDABLOQUEADA);
                // Tables 1 to 5 are expected, without the blocked table 2.
                Assert.Equal(new[] { 1, 3, 4, 5 }, mesas.Select(m => m.Numero));
                // Table 3 (the order's number) and table 4 (its extra table) both point to the
                // order; the free tables have no order.
                Assert.Equal(new int?[] { null, pedido.CODIGO, pedido.CODIGO, null }, mesas.Select(m => m.CodigoPedido));
                Assert.False(ctx.CONFIGURACAO.TemCredenciaisIfood());     // no iFood rows: nothing is configured
                ctx.CONFIGURACAO.Add(new CONFIGURACAO { PARAMETRO = ParametrosEnum.IfoodUsuario.Parametro.ToString(), VALOR = "", DESCRICAO = "Usuário iFood", TIPO = "System.String", GRUPO = "Ifood", DATAINSERT = DateTime.Now });
                ctx.SaveChanges();
                // A parameter row with an empty VALOR still does not count as configured
                // credentials.
                Assert.False(ctx.CONFIGURACAO.TemCredenciaisIfood());
            }
        }
    }
}
