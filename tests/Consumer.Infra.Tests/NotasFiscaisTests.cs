/*
 * Adds an order with two NFCE rows and one NFE row through the EF unit and checks that
 * ListarPedido returns each kind of note for the order. It then calls RemoverConsolidacao on both
 * command repositories with a cut-off date. Only the notes emitted after the cut-off lose their
 * XML path and consolidation stamp, and a second call finds nothing left to clear.
 */
using System;
using System.Linq;
using CALVONO.Consumer.Data.Entities;
using Xunit;

namespace Consumer.Infra.Tests
{
    /// <summary>NFC-e and NF-e records of an order and the removal of their consolidation.</summary>
    [Collection(InfraCollection.Name)]
    public class NotasFiscaisTests
    {
        private readonly InfraFixture _db;
        public NotasFiscaisTests(InfraFixture db) { _db = db; }

        [Fact]
        public void Lista_as_notas_do_pedido_e_remove_a_consolidacao_das_emitidas_depois_da_data()
        {
            var momento = new DateTime(2032, 6, 7, 20, 0, 0);
            using (var unidade = _db.Unidade())
            {
                // NovoPedido is the order builder from PedidosTests; 705 and T705 are this test's
                // own number and name.
                var codPedido = unidade.Unit.Pedido.Add(PedidosTests.NovoPedido(705, "T705", momento));
                // Emitted a year before the cut-off, so its path and stamp survive.
                var antiga = unidade.Unit.Nfce.Add(new NFCE
                {
                    PEDIDO = codPedido, SERIE = 1, NUMERO = 7051, CHAVEACESSO = "7051", DATAHORAEMISSAO = momento.AddYears(-1),
                    CAMINHOXML = "/xml/7051.xml", CONSOLIDADOEM = momento,
                });
                // Emitted at momento, which is after the cut-off of momento minus one day.
                var nova = unidade.Unit.Nfce.Add(new NFCE
                {
                    PEDIDO = codPedido, SERIE = 1, NUMERO = 7052, CHAVEACESSO = "7052", DATAHORAEMISSAO = momento,
                    CAMINHOXML = "/xml/7052.xml", CONSOLIDADOEM = momento, ARQUIVOCOPIADO = "S",
                });
                var nfe = unidade.Unit.Nfe.Add(new NFE
                {
                    CODIGOPEDIDO = codPedido, DATAHORAEMISSAO = momento, SERIE = 2, NUMERO = 7053, CHAVEACESSO = "7053", VALOR = 10m,
                    CODIGOSITUACAO = 1, CODIGOTIPODOCUMENTO = 1, NUMERODOCUMENTODESTINATARIO = "00000000191", CAMINHOXML = "/xml/7053.xml",
                });

                // The two NFCE codes come back older first, matching the asserted order.
                Assert.Equal(new[] { antiga, nova }, unidade.Unit.Nfce.ListarPedido(codPedido).Select(n => n.CODIGO));
                Assert.Equal(new[] { nfe }, unidade.Unit.Nfe.ListarPedido(codPedido).Select(n => n.CODIGO));
                // An unknown order gives an empty list.
                Assert.Empty(unidade.Unit.Nfce.ListarPedido(-1));

                // Cut-off is one day before momento: only the newer NFCE qualifies, so one row
                // changes.
                Assert.Equal(1, unidade.CmdUnit.NfceCmd.RemoverConsolidacao(momento.AddDays(-1)));
                // The NFE emitted at momento is counted too, although it never had a CONSOLIDADOEM
                // value.
                Assert.Equal(1, unidade.CmdUnit.NfeCmd.RemoverConsolidacao(momento.AddDays(-1)));
                // Repeating the call changes nothing: the row already cleared is not counted
                // again.
                Assert.Equal(0, unidade.CmdUnit.NfceCmd.RemoverConsolidacao(momento.AddDays(-1)));

                // Clearing sets both CAMINHOXML and CONSOLIDADOEM to null on the newer note, while
                // the older note keeps its path.
                Assert.Equal(DBNull.Value, _db.Sql("SELECT CAMINHOXML FROM NFCE WHERE CODIGO = @p0", nova));
                Assert.Equal(DBNull.Value, _db.Sql("SELECT CONSOLIDADOEM FROM NFCE WHERE CODIGO = @p0", nova));
                Assert.Equal("/xml/7051.xml", _db.Sql("SELECT CAMINHOXML FROM NFCE WHERE CODIGO = @p0", antiga));
                Assert.Equal(DBNull.Value, _db.Sql("SELECT CAMINHOXML FROM NFE WHERE CODIGO = @p0", nfe));
            }
        }
    }
}
