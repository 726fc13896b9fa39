/*
 * Extension methods over the PEDIDOS set that treat a non-null DATADELETE as a soft delete: Listar
 * drops deleted rows and most other list queries build on it, while the deleted-order listing and
 * the fiscal filter query the set directly. Query methods return composable IQueryable values that
 * run when enumerated. Mutators change the entity that Find returns and do not save it themselves.
 * AtualizarPedido and SolicitarFechamentoConta also call UpdateToken("P") on the context's
 * ATUALIZACAO set. VerificaPedido returns an empty string when an order may be changed, otherwise
 * a Portuguese message giving the reason.
 */
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace CALVONO.Consumer.Data.Context
{
    public static class DbSetPedidoExtensions
    {

        /// <summary>
        /// Find returns null for an unknown id, so this throws instead of returning false; it skips
        /// Listar, so deleted orders are found.
        /// </summary>
        public static bool IsExcluido(this IDbSet<PEDIDOS> dbSet, int id)
        {
            return dbSet.Find(id).DATADELETE != null;
        }
        public static IQueryable<PEDIDOS> Listar(this IDbSet<PEDIDOS> dbSet)
        {
            return dbSet.Where(e => e.DATADELETE == null);
        }
        /// <summary>
        /// Returns the expression rather than a query so it can be reused. When VALORTOTAL is null
        /// the total is rebuilt from its parts, e.g. delivery 5 + items 20 - discount 3 = 22 &gt;
        /// 0, so the order counts.
        /// </summary>
        public static Expression<Func<PEDIDOS, bool>> FiltroPendenteEmissaoFiscal(DateTime? dataInicialUso)
        {
            Expression<Func<PEDIDOS, bool>> lambda = r => r.DATADELETE == null &&
                                                          r.DATAFECHAMENTO != null &&
                                                          (r.NOTAEMITIDA == null || r.NOTAEMITIDA == 0) &&
                                                          (r.VALORTOTAL > 0 || (r.VALORTOTAL == null && (r.VALORENTREGA + (r.VALORTOTALITENS ?? 0) + (r.TOTALSERVICO ?? 0) + (r.VALORTROCO ?? 0) + (r.VALORIVA ?? 0) - (r.TOTALDESCONTO ?? 0) - (r.TOTALDESCONTOICMSDESON ?? 0)) > 0));
            if (dataInicialUso != null)
            {
                // Copied into a non-nullable local so the closure captures a plain DateTime.
                var inicio = dataInicialUso.Value;
                lambda = lambda.And(r => r.DATAFECHAMENTO >= inicio);
            }
            return lambda;
        }
        public static IQueryable<PEDIDOS> ListarPendentesEmissaoFiscal(this IDbSet<PEDIDOS> dbSet, DateTime? dataInicialUso)
        {
            // Skips Listar because the filter already excludes deleted rows.
            return dbSet.Where(FiltroPendenteEmissaoFiscal(dataInicialUso));

        }
        public static IQueryable<PEDIDOS> ListarPeriodo(this IDbSet<PEDIDOS> dbSet, DateTime dataInicial, DateTime dataFinal)
        {
            // Both bounds are inclusive, so a dataFinal at midnight excludes later times on that
            // day.
            return dbSet.Listar().Where(e => e.DATAABERTURA >= dataInicial && e.DATAABERTURA <= dataFinal)
                                 .OrderByDescending(p => p.CODIGO);
        }
        public static IQueryable<PEDIDOS> ListarExcluidosPorPeriodo(this IDbSet<PEDIDOS> dbSet, DateTime dataInicial, DateTime dataFinal)
        {
            // Newest deletions come first.
            return dbSet.Where(e => e.DATADELETE != null && e.DATADELETE >= dataInicial && e.DATADELETE <= dataFinal)
                        .OrderByDescending(p => p.DATADELETE);
        }
        public static IQueryable<PEDIDOS> ListarMesasOuComandasAbertos(this IDbSet<PEDIDOS> dbSet)
        {
            // NUMERO > 0 selects table or tab orders; the Include calls load contacts and
            // PEDIDOCARDAPIO in the same query.
            return dbSet.Listar().Where(e => e.DATAFECHAMENTO == null && e.NUMERO > 0)
                                 .OrderBy(p => p.NUMERO).Include(p => p.CONTATOS).Include(p => p.PEDIDOCARDAPIO);
        }
        public static void SolicitarImpressaoConta(this IDbSet<PEDIDOS> dbSet, int id, string SimOuNao)
        {
            // Unlike AtualizarPedido, this does not call UpdateToken.
            dbSet.Find(id).IMPRESSAOSOLICITADA = SimOuNao;
        }
        public static void AtualizarPedido(this IDbSet<PEDIDOS> dbSet, int id, int? codigoCliente, string obs, int qtdPessoas, ConsumerContext db)
        {
            var item = dbSet.Find(id);
            item.CODIGOCONTATOCLIENTE = codigoCliente;
            // The observation text is stored in NOME, and null becomes an empty string.
            item.NOME = obs ?? "";
            // Zero or negative counts become 1, e.g. -2 gives 1.
            item.QUANTIDADEPESSOAS = (qtdPessoas > 0 ? qtdPessoas : 1);
            db.ATUALIZACAO.UpdateToken("P");
        }
        public static void AtualizarTag(this IDbSet<PEDIDOS> dbSet, int id, string tag)
        {
            dbSet.Find(id).TAG = tag;
        }
        public static PEDIDOS SolicitarFechamentoConta(this IDbSet<PEDIDOS> dbSet, int id, string SimOuNao, ConsumerContext db)
        {
            var item = dbSet.Find(id);
            item.CONTASOLICITADA = SimOuNao;
            db.ATUALIZACAO.UpdateToken("P");
            // If CONFIG has no rows, config is null and the next line throws.
            var config = db.CONFIG.FirstOrDefault();
            if (config.IMPRIMIRCONTAAOMARCARFECHAMENTO == "S")
            {
                // The print flag copies SimOuNao, so clearing the close request also clears the
                // print request.
                SolicitarImpressaoConta(dbSet, id, SimOuNao);
            }
            return item;
        }
        public static bool IsFechado(this IDbSet<PEDIDOS> dbSet, int id)
        {
            // Projecting to two columns keeps the query small; deleted or unknown orders give
            // false.
            return dbSet.Listar().Select(p => new { p.CODIGO, p.DATAFECHAMENTO }).Any(p => p.CODIGO == id && p.DATAFECHAMENTO != null);
        }
        public static bool IsAvaliado(this IDbSet<PEDIDOS> dbSet, int id)
        {
            // An order counts as rated when its PEDIDOCARDAPIO row has a NOTA; deleted orders give
            // false.
            return dbSet.Listar().Select(p => p.PEDIDOCARDAPIO).Any(p => p != null && p.CODIGOPEDIDO == id && p.NOTA != null);
        }
        /// <summary>
        /// The checks run in priority order and only the first match sets the message. By default
        /// closed orders and delivery status are checked, but a requested bill is not.
        /// </summary>
        public static string VerificaPedido(this PEDIDOS item, bool verificarContaSolicitada = false, bool verificarPedidoFinalizado = true, bool verificarStatusDelivery = true)
        {
            if (item == null)
            {
                return "O pedido não foi criado.";
            }
            else
            {
                var msgErro = "";
                if (item.DATADELETE != null)
                {
                    msgErro = "Não é possível realizar alterações neste pedido pois ele já foi excluído.";
                }
                else if (item.DATAFECHAMENTO != null & verificarPedidoFinalizado)
                {
                    msgErro = "Não é possível realizar alterações neste pedido pois ele já foi finalizado.";
                }
                else if (item.CONTASOLICITADA == "S" & verificarContaSolicitada)
                {
                    msgErro = "Não é possível realizar alterações neste pedido pois já foi solicitado o fechamento da conta.";
                }
                else if (item.NUMERO == 0 && item.DELIVERY != null && verificarStatusDelivery)
                {
                    if (item.DELIVERY.STATUS == "S")
                    {
                        msgErro = "Não é possível realizar alterações neste pedido pois o status foi alterado para 'Saiu para Entrega'.";
                    }
                    else if (item.DELIVERY.STATUS == "F")
                    {
                        msgErro = "Não é possível realizar alterações neste pedido pois o status foi alterado para 'Finalizado / Entregue'.";
                    }
                    if (string.IsNullOrEmpty(msgErro) == false)
                    {
                        // For a blocked status, the hint goes on a new line after the reason.
                        msgErro += Environment.NewLine + "Altere o pedido para 'Aberto' ou 'Pronto / Para retirar' para prosseguir com alterações.";
                    }
                }
                return msgErro;
            }
        }
        public static IQueryable<PEDIDOS> ListarPedidosNumerosOcupados(this IDbSet<PEDIDOS> dbSet)
        {
            // The same filter as ListarMesasOuComandasAbertos, without ordering or eager loading.
            return dbSet.Listar().Where(p => p.DATAFECHAMENTO == null && p.NUMERO > 0);
        }
        public static IQueryable<PEDIDOS> ListarPedidosAguardandoImpressao(this IDbSet<PEDIDOS> dbSet)
        {
            return dbSet.Listar().Where(p => p.IMPRESSAOSOLICITADA == "S")
                                 .OrderBy(r => r.CODIGO);
        }

        public static decimal ValorTotalPago(this PEDIDOS item)
        {
            // Only non-deleted payments count, and a null VALOR adds 0; with no payments the sum
            // is 0.
            return Helper.ToDecimal(item.PAGAMENTOS.Where(p => p.DATADELETE == null).Sum(p => p.VALOR.GetValueOrDefault()));
        }

        public static bool IsIfood(this PEDIDOS item)
        {
            // These three checks compare the origin code with the matching PedidoOrigens value.
            return item.CODIGOPEDIDOORIGEM == (int)PedidoOrigens.Ifood;
        }
        public static bool IsMeldaNia(this PEDIDOS item)
        {
            return item.CODIGOPEDIDOORIGEM == (int)PedidoOrigens.MeldaNiaAppSite;
        }
        public static bool IsDeliveryHub(this PEDIDOS item)
        {
            return item.CODIGOPEDIDOORIGEM == (int)PedidoOrigens.DeliveryHub;
        }
    }
}
