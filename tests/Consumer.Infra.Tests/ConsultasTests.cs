/*
 * Runs repository queries on Firebird through the fixture's unit, taking entity repositories from
 * Unit and command repositories from CmdUnit. One test checks where the delivery customer list
 * takes an address from: an ENDERECO row when there is one, else the contact's own columns.
 * Another checks an order summary's count and average gap, and that saving a campaign customer
 * twice keeps one row. The last calls many repository methods with codes that match no row, so
 * each query is translated and run once. It ends by updating and reading back the single
 * order-number configuration row.
 */
using System;
using System.Linq;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Commom;
using Consumer.ServiceAbstractions.Repositories.Models;
using Xunit;

namespace Consumer.Infra.Tests
{
    /// <summary>
    /// Every query of the EF repositories runs once on Firebird (translated by the EF6 provider),
    /// and the customer list for delivery is checked with one customer with and one without an
    /// address row.
    /// </summary>
    [Collection(InfraCollection.Name)]
    public class ConsultasTests
    {
        private readonly InfraFixture _db;
        public ConsultasTests(InfraFixture db) { _db = db; }

        [Fact]
        public void Lista_clientes_para_delivery_com_e_sem_endereco()
        {
            // This is taken one second before the inserts, so both contacts' DATAINSERT lies after
            // it and the filtered call below must find both.
            var inicio = DateTime.Now.AddSeconds(-1);
            using (var unidade = _db.Unidade())
            {
                // This contact has only a phone on its own row. Its address comes solely from the
                // ENDERECO row added below.
                var comEndereco = unidade.Unit.Contato.Add(new CONTATOS { NOME = "CLIENTE 708 A", TIPO = "CF", BLOQUEARVENDAAPOSLIMITE = "N", FONEPRINCIPAL = "1199", DATAINSERT = DateTime.Now });
                // This contact keeps its address in its own ENDERECO and NUMERO columns and gets
                // no ENDERECO row.
                var semEndereco = unidade.Unit.Contato.Add(new CONTATOS { NOME = "CLIENTE 708 B", TIPO = "CF", BLOQUEARVENDAAPOSLIMITE = "N", ENDERECO = "Rua B", NUMERO = "2", DATAINSERT = DateTime.Now });
                unidade.Unit.Endereco.Add(new ENDERECO { CODIGOCONTATO = comEndereco, LOGRADOURO = "Rua A", NUMERO = "1", PRINCIPAL = true, DATAINSERT = DateTime.Now });

                // The name prefix keeps rows from other tests out. With null, both customers come
                // back.
                var lista = unidade.Unit.Contato.ListarClientesDelivery(null).Where(c => c.Nome.StartsWith("CLIENTE 708")).ToList();
                // The first customer's Endereco is the LOGRADOURO of its ENDERECO row, and the
                // second's is the contact's own ENDERECO column.
                Assert.Equal(new[] { "Rua A", "Rua B" }, lista.Select(c => c.Endereco));
                // CodigoEndereco is filled only for the customer that has an ENDERECO row.
                Assert.NotNull(lista[0].CodigoEndereco);
                Assert.Null(lista[1].CodigoEndereco);

                Assert.Equal(2, unidade.Unit.Contato.ListarClientesDelivery(inicio).Count(c => c.Nome.StartsWith("CLIENTE 708")));
                // SelecionarCliente finds the customer that has no ENDERECO row as well.
                Assert.Equal(semEndereco, unidade.Unit.Contato.SelecionarCliente(semEndereco, true).CODIGO);
            }
        }

        [Fact]
        public void Resumo_e_campanha_do_cliente()
        {
            // The first order opens at this moment and the second ten days later.
            var dia1 = new DateTime(2032, 7, 1, 12, 0, 0);
            using (var unidade = _db.Unidade())
            {
                // Codes out of date order: the later order is saved first.
                foreach (var abertura in new[] { dia1.AddDays(10), dia1 })
                {
                    // Both orders come from the same PedidosTests builder; only the opening moment
                    // differs.
                    var pedido = PedidosTests.NovoPedido(709, "T709", abertura);
                    // Both orders belong to customer 70901, the code the summary is asked for.
                    pedido.CODIGOCONTATOCLIENTE = 70901;
                    unidade.Unit.Pedido.Add(pedido);
                }
                // Starting one day before the first opening puts both orders in range. The summary
                // is one row for the customer.
                var resumo = Assert.Single(unidade.CmdUnit.ConsolidadoCmd.SelecionarConsolidadoPedido(70901, dia1.AddDays(-1)));
                Assert.Equal(2, resumo.QuantidadePedido);
                // Two openings ten days apart give an average gap of 10. That holds only if the
                // gap follows the dates and not the order the codes were saved in.
                Assert.Equal(10, resumo.MediaDiasEntrePedido);

                // Saving the same campaign and customer again keeps the one row.
                unidade.CmdUnit.CrmCampanhaClienteCmd.SalvarCliente(70902, 70901);
                unidade.CmdUnit.CrmCampanhaClienteCmd.SalvarCliente(70902, 70901);
                // COUNT comes back as a 64-bit integer, hence the expected 1L.
                Assert.Equal(1L, _db.Sql("SELECT COUNT(*) FROM CRMCAMPANHACLIENTE WHERE CODIGOCRMCAMPANHA = 70902"));
            }
        }

        [Fact]
        public void Consultas_dos_repositorios_rodam_no_firebird()
        {
            using (var unidade = _db.Unidade())
            {
                var u = unidade.Unit;
                // Every call here passes -1, "x" or another value that matches no row, so each
                // result is empty, null, false or zero. What matters is that the query is
                // translated and runs on Firebird without error.
                Assert.Null(u.Aparencia.RetornaLogo());
                Assert.False(u.AppDeliveryConfig.VerificarOutrasMaquinasOnline("M1"));
                Assert.Empty(u.AppDeliveryConfig.SelecionarOutrasMaquinasOnline("M1"));
                Assert.False(u.ClienteIntegracao.ExisteParaContatoEOrigem(-1, "ifood"));
                Assert.Empty(u.ComboItem.ListarItensCombo(-1));
                Assert.Empty(u.ComboItem.SelecionarPendentesSincronizacao(new[] { -1 }));
                Assert.Empty(u.ComboItemOpcao.ListarOpcoesCombo(-1));
                Assert.Null(u.ComboItemOpcao.SelecionarOpcaoCombo(-1, -1));
                Assert.Empty(u.ComboItemOpcao.SelecionarPendentesSincronizacao(new[] { -1 }));
                // Calls that take no code are filtered to negative codes afterwards, so rows left
                // by other tests cannot spoil the empty checks.
                Assert.Empty(u.Contato.ListarComContaCorrente().Where(c => c.CODIGO < 0));
                Assert.Empty(u.Contato.ListarSecundarios(-1));
                Assert.Null(u.Contato.SelecionarPorPedido(-1));
                // Server time varies, so it is only checked to be later than a fixed lower bound.
                Assert.True(u.Db.ObterDataHoraServidor() > new DateTime(2000, 1, 1));
                Assert.Empty(u.Endereco.Listar(-1));
                Assert.Empty(u.FormaPagamentoPrazo.ListarAtivasPorForma(-1));
                Assert.Null(u.HistoricoBackup.SelecionarUltimo());
                Assert.Empty(u.IFoodPedido.ListarCodigoPorPedido(-1));
                Assert.Empty(u.IFoodPedidoEvento.Listar("x"));
                Assert.Empty(u.ItemPedidoFicha.ListarItem(-1));
                Assert.Empty(u.MeldaNiaPedido.ListarCodigoPorPedido(-1));
                Assert.Empty(u.MesaComandaBloqueada.SelecionarNumeros());
                Assert.Null(u.Observacao.Selecionar("x", -1));
                Assert.Empty(u.PagamentoPrevisto.ListarPedido(-1, true));
                Assert.Null(u.PedidoGrupoEntrega.SelecionarCodigoGrupoEntrega(-1));
                Assert.Empty(u.PedidoGrupoEntrega.ListarCodigoPedido(-1));
                Assert.Empty(u.PedidoImpressao.ListarPedido(-1, true));
                Assert.Empty(u.PedidoItem.ListarCodigoCozinhaPrincipal(-1, DateTime.Today, false, null));
                Assert.Empty(u.PedidoItem.ListarCodigoCozinhaFilhos(-1, -1));
                Assert.Empty(u.PedidoItem.SelecionarPassivelDevolucao(-1, -1));
                Assert.Empty(u.PedidoItem.ListarCodigosPorTipoOuProduto(-1, 8, new[] { 1, 2 }));
                Assert.Empty(u.PedidoItem.ListarDetalhesPorTipo(-1, 8));
                Assert.False(u.PedidoItem.VerificarVinculoFiscal(-1));
                Assert.False(u.PedidoItem.VerificarImpressaoPrincipalOuFilhos(-1));
                Assert.Empty(u.PedidoItem.ListarEstruturaPedido(-1, null));
                Assert.Empty(u.PedidoItem.ListarFilho(-1, TiposItemFilho.Opcional, false));
                Assert.Empty(u.PedidoItem.ListarPorPedido(-1, new FiltroItem(true)));
                // An interval well before any test data must give an empty period list.
                Assert.Empty(u.Pedido.ListarPeriodo(new CALVONO.Common.Intervalo<DateTime>(new DateTime(1990, 1, 1), new DateTime(1990, 1, 2))));
                Assert.Empty(u.Pedido.ListarCodigoAguardandoImpressao().Where(c => c < 0));
                Assert.Empty(u.Pedido.ListarMesasOuComandasAbertos().Where(p => p.CODIGO < 0));
                Assert.Empty(u.Pos.ListarVinculados());
                Assert.Empty(u.ProdutoDetalheComplemento.Listar(-1, null));
                Assert.Empty(u.ProdutoFicha.ListarProdutoDetalhe(-1));
                Assert.Empty(u.ProdutoPersonalizado.ListarComTamanhoAtivo(true));
                Assert.Empty(u.ProdutoTamanho.SelecionarTamanhosProduto(-1));
                Assert.Empty(u.PromocaoAgenda.SelecionarConflitos(-1, 1, TimeSpan.FromHours(10), TimeSpan.FromHours(12)));
                Assert.False(u.PromocaoProdutoDetalhe.VerificarConflitos(-1, new[] { -2 }));
                Assert.Null(u.UnidadeComercializacao.SelecionarSigla("??"));
                Assert.Empty(u.WizardOpcao.SelecionarPendentesSincronizacao(new[] { -1 }));
                Assert.True(u.Util.TestarConexao(null));
                // Code -1 unlinks nothing, so zero rows are affected.
                Assert.Equal(0, u.Produto.DesvincularConfigIcmsSemUso(-1));
                // Each update affects one row, so PEDIDOSENHA holds a single configuration row.
                // The second call replaces the starting number 100 with 200 instead of adding a
                // row.
                Assert.Equal(1, u.PedidoSenha.AtualizarConfiguracao("S", 100, "D", "S", "N"));
                Assert.Equal(1, u.PedidoSenha.AtualizarConfiguracao("S", 200, "D", "S", "N"));
                // Reading the column back proves the last call's value was kept.
                Assert.Equal(200, _db.Sql("SELECT NUMEROINICIAL FROM PEDIDOSENHA"));
                // Clearing the current number also affects exactly that one row.
                Assert.Equal(1, u.PedidoSenha.LimparNumeroAtual());
            }
        }
    }
}
