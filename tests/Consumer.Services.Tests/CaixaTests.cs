/*
 * Drives the register service from the shared fixture's factory: each test creates a user, opens
 * that user's register, posts operations, closes it and reads the result back through the service
 * and the CAIXA table. Calls wrapped in _db.Ok are the ones expected to go through, and their
 * Model is read. Refusals are checked as bare calls with Assert.False on Success. The Operacao
 * helper gives every operation a payment method of its own, so the listing can be searched by
 * method description.
 */
using System;
using System.Linq;
using Consumer.ServiceAbstractions.Services.Financas.CaixaModels;
using Xunit;

namespace Consumer.Services.Tests
{
    /// <summary>The cash register: opening, entries and withdrawals, and closing.</summary>
    [Collection(ServicosCollection.Name)]
    public class CaixaTests
    {
        /// <summary>
        /// The shared fixture; the collection attribute makes xUnit run these tests one after
        /// another against the same database.
        /// </summary>
        private readonly ServicosFixture _db;
        public CaixaTests(ServicosFixture db) { _db = db; }

        /// <summary>
        /// Each call inserts a new active FORMASPAGAMENTO row with the given description and uses
        /// its code, so "Dinheiro 802" used twice below becomes two separate methods.
        /// </summary>
        private CriacaoOperacaoParam Operacao(string tipo, decimal valor, string forma) => new CriacaoOperacaoParam
            { Tipo = tipo, Valor = valor, CodigoFormaPagamento = _db.Inserir("INSERT INTO FORMASPAGAMENTO (DESCRICAO, ATIVO) VALUES (@p0, 1)", forma) };

        [Fact]
        public void Abre_movimenta_e_fecha_o_caixa()
        {
            var codUsuario = _db.Usuario("caixa801");
            using (var fabrica = _db.Fabrica())
            {
                var servico = fabrica.CriarCaixaService(null);
                _db.Ok(servico.Abrir(new AberturaCaixaParam { CodigoUsuario = codUsuario, SaldoInicial = 100m, Observacao = "Turno 801" }));
                var caixa = _db.Ok(servico.SelecionarAberto(codUsuario)).Model;
                Assert.Equal(100m, caixa.SaldoInicial);

                _db.Ok(servico.CriarOperacao(caixa.Codigo, Operacao(TiposMovimentacaoCaixa.EntradaAcrescimo, 30m, "Dinheiro 801")));
                _db.Ok(servico.CriarOperacao(caixa.Codigo, Operacao(TiposMovimentacaoCaixa.SaidaSangria, 20m, "Pix 801")));
                var movimentos = _db.Ok(servico.ListarMovimentacao(caixa.Codigo)).Model;
                // Single on the suffixed description picks this test's entry out of the register's
                // movements.
                Assert.Equal(30m, movimentos.Single(m => m.FormaPagamento == "Dinheiro 801").Entrada);
                Assert.Equal(20m, movimentos.Single(m => m.FormaPagamento == "Pix 801").Saida);

                // Fechar takes the computed final balance and the counted one. 110 = 100 opening +
                // 30 entry − 20 withdrawal is stored as SaldoFinal, and 108 as
                // SaldoFinalInformado.
                _db.Ok(servico.Fechar(caixa.Codigo, 110m, 108m));
                var fechado = _db.Ok(servico.Selecionar(caixa.Codigo)).Model;
                Assert.NotNull(fechado.DataFechamento);
                Assert.Equal(110m, fechado.SaldoFinal);
                Assert.Equal(108m, fechado.SaldoFinalInformado);
                // Once closed, the user has no open register, and SelecionarAberto answers with a
                // null Model rather than a failure.
                Assert.Null(_db.Ok(servico.SelecionarAberto(codUsuario)).Model);
            }
        }

        [Fact]
        public void Um_caixa_aberto_por_usuario_caixa_desconhecido_falha_e_saida_posterior_corrige_o_saldo_final()
        {
            var codUsuario = _db.Usuario("caixa802");
            using (var fabrica = _db.Fabrica())
            {
                var servico = fabrica.CriarCaixaService(null);
                _db.Ok(servico.Abrir(new AberturaCaixaParam { CodigoUsuario = codUsuario, SaldoInicial = 50m }));
                _db.Ok(servico.Abrir(new AberturaCaixaParam { CodigoUsuario = codUsuario, SaldoInicial = 70m })); // opens nothing
                // Only one CAIXA row exists for the user, although both Abrir calls passed through
                // Ok.
                Assert.Equal(1, Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM CAIXA WHERE CODIGOUSUARIO = @p0", codUsuario)));
                var codCaixa = _db.Ok(servico.SelecionarAberto(codUsuario)).Model.Codigo;

                // -802 matches no register, so both closing and posting an operation are refused.
                Assert.False(servico.Fechar(-802, 0m).Success);
                Assert.False(servico.CriarOperacao(-802, Operacao(TiposMovimentacaoCaixa.SaidaSangria, 1m, "Dinheiro 802")).Success);

                // A withdrawal on a closed register lowers its final balance.
                _db.Ok(servico.Fechar(codCaixa, 300m));
                // Closed at 300, the 50 withdrawal brings SaldoFinal to 300 − 50 = 250, while
                // SaldoInicial keeps the 50 it was opened with.
                _db.Ok(servico.CriarOperacao(codCaixa, Operacao(TiposMovimentacaoCaixa.SaidaSangria, 50m, "Dinheiro 802")));
                var caixa = _db.Ok(servico.Selecionar(codCaixa)).Model;
                Assert.Equal(50m, caixa.SaldoInicial);
                Assert.Equal(250m, caixa.SaldoFinal);
            }
        }
    }
}
