/*
 * Seeds one cash register with a payment and two register operations, one of them marked deleted.
 * It then checks that the command repository's payment listing, operation listing and history
 * totals read the same rows. All three must leave out the deleted operation.
 */
using System;
using System.Linq;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Services.Financas.CaixaModels;
using Xunit;

namespace Consumer.Infra.Tests
{
    /// <summary>The cash register movements read by the command repository.</summary>
    [Collection(InfraCollection.Name)]
    public class CaixaTests
    {
        private readonly InfraFixture _db;
        public CaixaTests(InfraFixture db) { _db = db; }

        [Fact]
        public void Lista_pagamentos_e_operacoes_do_caixa()
        {
            var momento = new DateTime(2032, 5, 6, 9, 0, 0);
            using (var unidade = _db.Unidade())
            {
                var codForma = unidade.Unit.FormaPagamento.Add(new FORMASPAGAMENTO { DESCRICAO = "Dinheiro 704", ATIVO = 1, CODIGOFISCAL = 1 });
                // The opening balance of 50 is never asserted. The checks below rest only on the
                // payment of 20 and the two operations.
                var codCaixa = unidade.Unit.Caixa.Add(new CAIXA { CODIGOUSUARIO = 1, DATAABERTURA = momento, SALDOINICIAL = 50m });
                var codPedido = unidade.Unit.Pedido.Add(PedidosTests.NovoPedido(704, "T704", momento));
                unidade.Unit.Pagamento.Add(new PAGAMENTOS
                {
                    CODIGOPEDIDO = codPedido, CODIGOFORMAPAGAMENTO = codForma, CODIGOCAIXA = codCaixa, VALOR = 20m,
                    DATAPAGAMENTO = momento, CODIGOCATEGORIACONTAS = 1,
                });
                unidade.Unit.CaixaOperacao.Add(new CAIXAOPERACAO
                {
                    CODIGOCAIXA = codCaixa, CODIGOFORMAPAGAMENTO = codForma, DATAOPERACAO = momento.AddHours(1), VALORSAIDA = 5m, TIPO = "S", OBSERVACAO = "Troco",
                });
                // Setting DATADELETE makes this entry of 9 count as deleted, so the operations
                // listing below holds only the withdrawal of 5.
                unidade.Unit.CaixaOperacao.Add(new CAIXAOPERACAO
                {
                    CODIGOCAIXA = codCaixa, CODIGOFORMAPAGAMENTO = codForma, DATAOPERACAO = momento.AddHours(2), VALORENTRADA = 9m, TIPO = "A", DATADELETE = momento.AddHours(3),
                });

                // Assert.Single also proves this order's payment is the only one tied to the
                // register. Entrada carries the payment's VALOR and FormaPagamento the form's
                // DESCRICAO.
                var pagamento = Assert.Single(unidade.CmdUnit.CaixaCmd.ListarMovimentacaoPagamentos(codCaixa));
                Assert.Equal(20m, pagamento.Entrada);
                Assert.Equal("Dinheiro 704", pagamento.FormaPagamento);

                // TIPO "S" is the one that comes out labelled as a withdrawal, with the
                // operation's OBSERVACAO passed through as Observacao.
                var operacao = Assert.Single(unidade.CmdUnit.CaixaCmd.ListarMovimentacaoOperacoes(codCaixa));
                // The CASE of the query yields a fixed-length text, so Firebird pads the shorter labels.
                Assert.Equal("Saída - Sangria", operacao.Descricao.TrimEnd());
                Assert.Equal("Troco", operacao.Observacao);

                // An unknown register code gives an empty list, not an error.
                Assert.Empty(unidade.CmdUnit.CaixaCmd.ListarMovimentacaoPagamentos(-1));

                // The history's totals leave out the deleted addition, as the listing does.
                var historico = Assert.Single(unidade.CmdUnit.CaixaCmd.ListarHistorico(new CaixaHistoricoFiltroParam { CodigoUsuario = 1 }), h => h.Codigo == codCaixa);
                // An addition total of 0 rather than 9, next to a withdrawal total of 5, shows the
                // deleted row's value stays out of the sums.
                Assert.Equal(0m, historico.EntradaAcrescimo);
                Assert.Equal(5m, historico.SaidaSangria);
            }
        }
    }
}
