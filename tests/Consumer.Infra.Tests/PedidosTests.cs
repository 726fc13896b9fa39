/*
 * Tests that orders and their items written through the EF unit of work can be read back several
 * ways: through the EF repositories, through a filter expression built for the item search, and
 * through the command repositories, which take filters naming a table and column. A second test
 * builds one command from opening or closing intervals, column filters, a status and a sort order.
 * A third checks that a filter on a table outside the query is refused. Each test works inside one
 * unit taken from the shared fixture, so every row it adds is visible to the reads that follow in
 * the same block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVONO.Common.Data.Command.Patterns.V2.Repositories;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Entities;
using Consumer.Abstractions.Data.Filters;
using Consumer.Common.Filters;
using Consumer.Common.Filters.Values;
using Consumer.ServiceAbstractions.Commom;
using Consumer.ServiceAbstractions.Repositories.Models;
using Consumer.Services.Infra.Filters.PedidoItens;
using Consumer.Services.Infra.Filters.Pedidos;
using Xunit;

namespace Consumer.Infra.Tests
{
    /// <summary>Orders and their items: the EF repositories and the command repositories of sales.</summary>
    [Collection(InfraCollection.Name)]
    public class PedidosTests
    {
        /// <summary>
        /// Supplied by xUnit through the collection named in the attribute, so every test class in
        /// that collection gets the same fixture instance.
        /// </summary>
        private readonly InfraFixture _db;
        public PedidosTests(InfraFixture db) { _db = db; }

        /// <summary>
        /// Leaves DATAFECHAMENTO and DATADELETE unset, so the order reads as open; the tests set
        /// those dates on the returned entity to make closed or deleted rows.
        /// </summary>
        internal static PEDIDOS NovoPedido(int numero, string tag, DateTime abertura) => new PEDIDOS
        {
            DATAABERTURA = abertura, NUMERO = numero, NOME = "", TAG = tag, CONTASOLICITADA = "N",
            IMPRESSAOSOLICITADA = "N", QUANTIDADEPESSOAS = 1, CODIGOPEDIDOORIGEM = 1, VALORENTREGA = 0,
        };

        /// <summary>
        /// codPai is null for a main item and the parent item's code otherwise; in the first test
        /// type 1 marks main items, 2 a child that ListarFilho returns as Certo, and 4 one it
        /// returns as Opcional.
        /// </summary>
        internal static ITENSPEDIDO NovoItem(int codPedido, int? codPai, int tipo, decimal qtd, DateTime momento) => new ITENSPEDIDO
        {
            CODIGOPEDIDO = codPedido, CODIGOPAI = codPai, CODIGOITEMPEDIDOTIPO = tipo, QUANTIDADE = qtd, VALORUNITARIO = 5m,
            DETALHES = "", IMPRESSO = "N", JUNCAOMESA = "N", DATAHORACADASTRO = momento, CODIGOPEDIDOORIGEM = 1,
        };

        [Fact]
        public void Grava_pedido_e_itens_e_le_pelos_repositorios_ef_e_de_comando()
        {
            // Every row in this test uses this one instant; only the deleted item's DATADELETE is
            // set five minutes later.
            var abertura = new DateTime(2032, 3, 4, 19, 0, 0);
            using (var unidade = _db.Unidade())
            {
                // Add returns the new row's code, which the items below take as their order or as
                // their parent.
                var codPedido = unidade.Unit.Pedido.Add(NovoPedido(701, "T701", abertura));
                var principal = unidade.Unit.PedidoItem.Add(NovoItem(codPedido, null, 1, 2m, abertura));
                var complemento = unidade.Unit.PedidoItem.Add(NovoItem(codPedido, principal, 2, 1m, abertura));
                var opcao = unidade.Unit.PedidoItem.Add(NovoItem(codPedido, principal, 4, 1m, abertura));
                // A fourth item, also main, but deleted: it is counted where deleted rows are
                // included and left out everywhere else below.
                var excluido = NovoItem(codPedido, null, 1, 1m, abertura);
                excluido.DATADELETE = abertura.AddMinutes(5);
                unidade.Unit.PedidoItem.Add(excluido);

                // EF repositories.
                Assert.Equal(codPedido, unidade.Unit.Pedido.SelecionarNumeroAberto(701).CODIGO);
                Assert.Equal(701, unidade.Unit.Pedido.SelecionarNumero(codPedido).Numero);
                // A code that matches no order gives null rather than an exception.
                Assert.Null(unidade.Unit.Pedido.SelecionarNumero(-1));
                // Only the main item comes back; the deleted main item is left out.
                Assert.Equal(new[] { principal }, unidade.Unit.PedidoItem.ListarEstruturaCodigoPrincipalPedido(codPedido));
                Assert.Equal(new[] { complemento, opcao }, unidade.Unit.PedidoItem.ListarEstruturaCodigo(principal));
                Assert.Equal(new[] { complemento }, unidade.Unit.PedidoItem.ListarFilho(principal, TiposItemFilho.Certo, true).Select(i => i.CODIGO));
                Assert.Equal(new[] { opcao }, unidade.Unit.PedidoItem.ListarFilho(principal, TiposItemFilho.Opcional, true).Select(i => i.CODIGO));
                // FiltroItem(false, true, true) returns all four rows, the deleted one included,
                // while FiltroItem(false) on the next line leaves only one.
                Assert.Equal(4, unidade.Unit.PedidoItem.ListarPorPedido(codPedido, new FiltroItem(false, true, true)).Count());
                Assert.Single(unidade.Unit.PedidoItem.ListarPorPedido(codPedido, new FiltroItem(false)));
                Assert.True(unidade.Unit.PedidoItem.VerificarItensLancados(codPedido));
                Assert.Contains(codPedido, unidade.Unit.Pedido.ListarCodigosMobilePorTag(10, "T701"));

                // The item search's filter on the order code picks the order's four items.
                var doPedido = new PedidoItemExpressao().CriarCodigoPedido(new Int32FilterItem(PedidoItemColunas.CodigoPedido, FilterOperators.Equal, codPedido));
                Assert.Equal(4, unidade.Unit.PedidoItem.Count(new EFFilterParam<ITENSPEDIDO> { Filter = doPedido }));

                // Command repositories: the SQL of 027 with filters given by table and column.
                Assert.Equal("T701", unidade.CmdUnit.PedidoCmd.SelecionarTag(codPedido));
                // The closing date is tested with IsNull and the deletion date with IsDbNull; with
                // number 701 they pick the one open, undeleted order of this test.
                var filtros = new List<IFilterItem>
                {
                    new Int32FilterItem(PedidoColunas.Numero, FilterOperators.EqualTo, 701),
                    new DateTimeFilterItem(PedidoColunas.FechadoEm, FilterOperators.IsNull, null),
                    new DateTimeFilterItem(PedidoColunas.ExcluidoEm, FilterOperators.IsDbNull, null),
                };
                Assert.Equal(new[] { codPedido }, unidade.CmdUnit.VendaCmd.SelecionarPedidoCodigoPrimeiro(new CmdSelectParam { Filters = filtros }));

                var pedidos = unidade.CmdUnit.VendaCmd.SelecionarPedido(new CmdSelectParam
                {
                    Filters = new List<IFilterItem> { new Int32FilterItem(PedidoColunas.Codigo, FilterOperators.Equals, codPedido) },
                }).ToList();
                Assert.Equal(codPedido, Assert.Single(pedidos).Codigo);

                var itemValidacao = unidade.CmdUnit.VendaCmd.SelecionarItemPedidoValidacao(new CmdSelectParam
                {
                    Filters = new List<IFilterItem> { new Int32FilterItem(new FilterColumn("ItensPedido", "Codigo", Consumer.Abstractions.Data.ColumnDataTypes.Int), FilterOperators.Equal, principal) },
                });
                Assert.Null(itemValidacao); // the item has no product detail, which the query joins
            }
        }

        [Fact]
        public void Historico_de_pedidos_junta_predicados_filtros_e_ordem_num_so_comando()
        {
            var abertura = new DateTime(2032, 7, 8, 21, 0, 0);
            using (var unidade = _db.Unidade())
            {
                // Two orders share number 709: this one stays open, and the second opens 30
                // minutes later and closes an hour after the first opened.
                var aberto = unidade.Unit.Pedido.Add(NovoPedido(709, "T709", abertura));
                var fechado = NovoPedido(709, "T709", abertura.AddMinutes(30));
                fechado.DATAFECHAMENTO = abertura.AddHours(1);
                var codFechado = unidade.Unit.Pedido.Add(fechado);

                // The opening interval, from a minute before to two hours after, holds both
                // orders; sorting by DataAbertura descending puts the order opened at +30 minutes
                // first.
                var param = new Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels.PesquisaPedidoHistoricoParam
                {
                    Abertura = new CALVONO.Common.Intervalo<DateTime>(abertura.AddMinutes(-1), abertura.AddHours(2)),
                    Filters = new List<IFilterItem> { new Int32FilterItem(PedidoColunas.Numero, FilterOperators.Equals, 709) },
                    Orders = new List<CALVONO.Common.Data.SortOption> { new CALVONO.Common.Data.SortOption { ColumnName = "DataAbertura", SortDirection = CALVONO.Common.Data.SortDirections.Desc } },
                };
                var gerador = new Consumer.Services.Infra.Commands.PedidoHistoricoGenerator();

                var todos = unidade.CmdUnit.DbCmd.GetData(gerador.CreateCommand(param), gerador.Map).ToList();
                // Trace: the closed order opened at +30 min and the open one at +0, so the
                // descending order gives codFechado, then aberto.
                Assert.Equal(new[] { codFechado, aberto }, todos.Select(p => p.Codigo));
                Assert.Equal(new[] { "FP", "EA" }, todos.Select(p => p.Status));

                // The same generator and param are reused; setting Status narrows the next command
                // to the open order.
                param.Status = "EA";
                var abertos = unidade.CmdUnit.DbCmd.GetData(gerador.CreateCommand(param), gerador.Map).ToList();
                Assert.Equal(aberto, Assert.Single(abertos).Codigo);

                // With only a closing range, a deleted order stays out all the same.
                var excluido = NovoPedido(709, "T709", abertura.AddMinutes(40));
                // Both dates fall inside the closing interval set below, so only the deletion date
                // keeps this row out.
                excluido.DATAFECHAMENTO = excluido.DATADELETE = abertura.AddHours(1);
                unidade.Unit.Pedido.Add(excluido);
                // Clearing Status and Abertura leaves the closing interval and the number filter;
                // the open order has no closing date, so only codFechado is left.
                param.Status = null;
                param.Abertura = null;
                param.Fechamento = new CALVONO.Common.Intervalo<DateTime>(abertura, abertura.AddHours(2));
                var fechados = unidade.CmdUnit.DbCmd.GetData(gerador.CreateCommand(param), gerador.Map).ToList();
                Assert.Equal(codFechado, Assert.Single(fechados).Codigo);
            }
        }

        [Fact]
        public void Filtro_de_tabela_fora_da_consulta_e_recusado_e_a_conexao_fica_fechada()
        {
            using (var unidade = _db.Unidade())
            {
                // PRODUTOS is not among the tables of the order-code query, so this filter cannot
                // be placed in it.
                var filtro = new CmdSelectParam
                {
                    Filters = new List<IFilterItem> { new Int32FilterItem(new FilterColumn("PRODUTOS", "Codigo", Consumer.Abstractions.Data.ColumnDataTypes.Int), FilterOperators.Equals, 1) },
                };

                Assert.Throws<ArgumentException>(() => unidade.CmdUnit.VendaCmd.SelecionarPedidoCodigo(filtro));

                // The cast reaches the Firebird connection of the command unit; the state check
                // shows the refused filter did not leave the connection open.
                var conexao = ((Consumer.Services.Infra.ConsumerUnitOfWorkCmd<FirebirdSql.Data.FirebirdClient.FbConnection>)unidade.CmdUnit).Connection;
                Assert.Equal(System.Data.ConnectionState.Closed, conexao.State);
            }
        }
    }
}
