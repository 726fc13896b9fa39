/*
 * Query and soft-delete helpers for payments. The Listar overloads drop rows with DATADELETE set:
 * as queries on IDbSet and in memory on loaded collections. Excluir marks a payment deleted. When
 * the payment has a cash register and a payment method, it also adds a CAIXAOPERACAO outflow, with
 * an observation from CriarObsCaixa unless one is passed.
 */
using System;
using System.Collections.Generic;
using CALVONO.Consumer.Data.Entities;
using System.Linq;
using System.Data.Entity;

namespace CALVONO.Consumer.Data.Context
{
    public static class DbSetPagamentoExtensions
    {
        public static IQueryable<PAGAMENTOS> Listar(this IDbSet<PAGAMENTOS> dbSet, int codigoPedido)
        {
            return dbSet.Where(r => r.CODIGOPEDIDO == codigoPedido && r.DATADELETE == null);
        }
        
        public static IQueryable<PAGAMENTOS> Listar(this IDbSet<PAGAMENTOS> dbSet)
        {
            return dbSet.Where(e => e.DATADELETE == null);
        }

        /// <summary>
        /// Works on an already loaded collection, so the filter runs in memory rather than in SQL.
        /// </summary>
        public static IEnumerable<PAGAMENTOS> Listar(this ICollection<PAGAMENTOS> dbSet)
        {
            return dbSet.Where(e => e.DATADELETE == null);
        }
        
        /// <summary>
        /// Monta uma string de justificativa para pagamentos excluídos que estejam vinculados a um caixa específico.
        /// </summary>
        public static string CriarObsCaixa(this PAGAMENTOS self, int codUsuario)
        {
            string obsCaixa;
            // The order case wins when CODIGOPEDIDO and CODIGOCONTACORRENTE are both positive.
            if (self.CODIGOPEDIDO > 0)
            {
                obsCaixa = string.Format("O usuário {0} excluiu um pagamento do pedido {1} pertencente a esse caixa.",
                                        codUsuario, self.CODIGOPEDIDO);
            }
            else if (self.CODIGOCONTACORRENTE > 0)
            {
                obsCaixa = string.Format("O usuário {0} excluiu um pagamento de fiado/conta corrente de {1} pertencente a esse caixa.",
                                        codUsuario, self.CONTACORRENTE1.CONTATOS.NOME);
            }
            else
            {
                obsCaixa = string.Format("O usuário {0} excluiu um pagamento pertencente a esse caixa.", codUsuario);
            }

            return obsCaixa;
        }
        
        public static void Excluir(this PAGAMENTOS pagamento, ConsumerContext db, int codigoUsuario, string obsMovimentacaoCaixa = null)
        {
            // A payment without a cash register or payment method is only soft-deleted, and no
            // cash movement is recorded.
            if (pagamento.CODIGOCAIXA > 0 && pagamento.CODIGOFORMAPAGAMENTO > 0) {
                obsMovimentacaoCaixa = obsMovimentacaoCaixa ?? pagamento.CriarObsCaixa(codigoUsuario);
                                
                var operacaoCaixa = new CAIXAOPERACAO() {
                    CODIGOCAIXA = (int)pagamento.CODIGOCAIXA,
                    CODIGOFORMAPAGAMENTO = (int)pagamento.CODIGOFORMAPAGAMENTO,
                    DATAOPERACAO = DateTime.Now,
                    TIPO = "E",
                    VALORSAIDA = pagamento.VALOR,
                    OBSERVACAO = obsMovimentacaoCaixa,
                    CAIXA = db.CAIXA.FirstOrDefault(c => c.CODIGO == pagamento.CODIGOCAIXA)
                };
                
                // Only a closed register has its SALDOFINAL lowered, by the absolute payment
                // value, with a null VALOR counted as 0. For example, a closed register at 500
                // with a payment of 30 or -30 ends at 470. An open register's balance is left
                // alone.
                if (operacaoCaixa.CAIXA != null) {
                    if (operacaoCaixa.CAIXA.DATAFECHAMENTO != null) {
                        operacaoCaixa.OBSERVACAO += " O valor final do caixa foi atualizado.";
                        operacaoCaixa.CAIXA.SALDOFINAL -= Math.Abs(pagamento.VALOR ?? 0);
                    }
                }

                // Nothing is saved here. The caller's SaveChanges on this same db persists the
                // operation, the balance change and DATADELETE together.
                db.CAIXAOPERACAO.Add(operacaoCaixa);
            }

            pagamento.DATADELETE = DateTime.Now;
        }
    }
}
