/*
 * Queries current-account entries by order and by client. Single-row lookups pick the entry with
 * the highest CODIGO. ListarExtrato chains optional day-bounded date filters and a row limit onto
 * one query before running it.
 */
using Consumer.ServiceAbstractions.Repositories;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace Consumer.Services.Infra.Repositories
{
    public class ContaCorrenteRepository : EFCrudRepository<CONTACORRENTE, int, ConsumerContext>, IContaCorrenteRepository
    {
        public ContaCorrenteRepository(ConsumerContext context) :
            base(context)
        {
            // Gives the base repository a test for entries whose CODIGO is still 0, the default of
            // the int key.
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<System.Func<CONTACORRENTE, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        public IEnumerable<CONTACORRENTE> ListarPorPedido(int codPedido)
        {
            Expression<System.Func<CONTACORRENTE, bool>> condition =
                (r) => r.CODIGOPEDIDO == codPedido;

            // Unlike the other reads here, this one is tracked, so the returned entries can be
            // edited and saved through this context.
            return Db.CONTACORRENTE.Where(condition).OrderBy(r=> r.CODIGO).ToList();
        }
        public CONTACORRENTE SelecionarUltimoPedido(int codPedido)
        {
            Expression<System.Func<CONTACORRENTE, bool>> condition =
                (r) => r.CODIGOPEDIDO == codPedido;

            // The highest CODIGO counts as the latest entry for the order; returns null when the
            // order has none.
            return Db.CONTACORRENTE.AsNoTracking().Where(condition).OrderByDescending(r=> r.CODIGO).Take(1).FirstOrDefault();
        }
        public CONTACORRENTE SelecionarUltimoCliente(int codCliente)
        {
            Expression<System.Func<CONTACORRENTE, bool>> condition =
                (r) => r.CODIGOCLIENTE == codCliente;

            return Db.CONTACORRENTE.AsNoTracking().Where(condition).OrderByDescending(r=> r.CODIGO).Take(1).FirstOrDefault();
        }
        public IEnumerable<CONTACORRENTE> ListarExtrato(int codigoCliente, System.DateTime? dataIni, System.DateTime? dataFim, int limit)
        {
            var query = Db.CONTACORRENTE.Include(c => c.PEDIDOS).Include(c => c.USUARIOS).Include(c => c.CONTACORRENTE1)
                .Where(cc => cc.CODIGOCLIENTE == codigoCliente);

            if(dataIni != null)
            {
                // Truncating outside the lambda hands EF a plain parameter, since LINQ to Entities
                // cannot translate DateTime.Date.
                var inicio = dataIni.Value.Date;
                query = query.Where(cc => cc.DATAHORA >= inicio);
            }
            if(dataFim != null)
            {
                // The end bound is an exclusive midnight of the following day, so an end at 15:30
                // still keeps that day's later entries.
                var fim = dataFim.Value.Date.AddDays(1);
                query = query.Where(cc => cc.DATAHORA < fim);
            }

            query = query.OrderByDescending(cc => cc.CODIGO);
            if (limit > 0)
            {
                query = query.Take(limit);
            }
            // Newest rows come first so that Take keeps them, and they are then re-sorted
            // ascending in memory; with limit 3 and codes 1 to 5, this fetches 5, 4, 3 and returns
            // 3, 4, 5, while a limit of 0 or less returns all rows.
            return query.ToList().OrderBy(cc => cc.CODIGO).ToList();
        }
    }
}
