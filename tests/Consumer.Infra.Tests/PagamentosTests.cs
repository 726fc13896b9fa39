/*
 * Records one payment for an order, with its payment form and cash register, through the EF unit.
 * It checks the payment queries before and after the payment is marked deleted by stamping
 * DATADELETE. Before the delete, the order has an active payment, the payment matches the
 * integrated-payment lookup, and the order's last cash register is found. Afterwards, only the
 * listing that includes deleted rows still returns it.
 */
using System;
using System.Linq;
using CALVONO.Consumer.Data.Entities;
using Xunit;

namespace Consumer.Infra.Tests
{
    /// <summary>Payments of an order and the cash register they went into.</summary>
    [Collection(InfraCollection.Name)]
    public class PagamentosTests
    {
        private readonly InfraFixture _db;
        public PagamentosTests(InfraFixture db) { _db = db; }

        [Fact]
        public void Grava_pagamentos_verifica_os_ativos_o_integrado_e_o_caixa()
        {
            var momento = new DateTime(2032, 4, 5, 12, 0, 0);
            using (var unidade = _db.Unidade())
            {
                var codPedido = unidade.Unit.Pedido.Add(PedidosTests.NovoPedido(703, "T703", momento));
                var codForma = unidade.Unit.FormaPagamento.Add(new FORMASPAGAMENTO { DESCRICAO = "Cartão 703", ATIVO = 1, CODIGOFISCAL = 3 });
                var codCaixa = unidade.Unit.Caixa.Add(new CAIXA { CODIGOUSUARIO = 1, DATAABERTURA = momento, SALDOINICIAL = 100m });
                var codPagamento = unidade.Unit.Pagamento.Add(new PAGAMENTOS
                {
                    CODIGOPEDIDO = codPedido, CODIGOFORMAPAGAMENTO = codForma, CODIGOCAIXA = codCaixa, VALOR = 42.5m,
                    DATAPAGAMENTO = momento, CODIGOCATEGORIACONTAS = 1, OBSERVACAO = "TEF", NUMEROAUTORIZACAOCARTAO = "A703", NSUTRANSACAO = 703,
                });

                Assert.True(unidade.Unit.Pagamento.VerificarPagamentoAtivo(codPedido));
                // With true, the codes of the order's undeleted payments come back; here the
                // single payment.
                Assert.Equal(new[] { codPagamento }, unidade.Unit.Pagamento.ListarCodigoPedido(codPedido, true));
                // With a null NSU, value, observation and authorization number are enough to
                // match.
                Assert.True(unidade.Unit.Pagamento.VerificarPagamentoIntegrado(42.5m, "TEF", "A703", null));
                // With an NSU given it must also equal NSUTRANSACAO: 703 matches, 704 does not.
                Assert.True(unidade.Unit.Pagamento.VerificarPagamentoIntegrado(42.5m, "TEF", "A703", 703));
                Assert.False(unidade.Unit.Pagamento.VerificarPagamentoIntegrado(42.5m, "TEF", "A703", 704));
                // Cash register of the order's latest payment.
                Assert.Equal(codCaixa, unidade.Unit.Pagamento.SelecionarUltimoCaixaPedido(codPedido).CODIGO);

                // A deleted payment stays in the full list only.
                var pagamento = unidade.Unit.Pagamento.ListarPedido(codPedido, true).Single();
                // Deletion is a stamp on the row, not a removal; Modify writes it back.
                pagamento.DATADELETE = momento.AddMinutes(1);
                unidade.Unit.Pagamento.Modify(pagamento);

                Assert.False(unidade.Unit.Pagamento.VerificarPagamentoAtivo(codPedido));
                Assert.Empty(unidade.Unit.Pagamento.ListarPedido(codPedido, true));
                Assert.Single(unidade.Unit.Pagamento.ListarPedido(codPedido, false));
                // A deleted payment no longer counts for the last cash register, so null.
                Assert.Null(unidade.Unit.Pagamento.SelecionarUltimoCaixaPedido(codPedido));
            }
        }
    }
}
