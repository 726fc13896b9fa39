/*
 * Keeps the set of blocked table/tab numbers, each row found by its NUMERO, and lists those
 * numbers for callers.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Repositories;

namespace Consumer.Services.Infra.Repositories
{
    /// <summary>Repository for the blocked table/tab numbers (MESACOMANDABLOQUEADA), keyed by the number.</summary>
    public class MesaComandaBloqueadaRepository : EFCrudRepository<MESACOMANDABLOQUEADA, int, ConsumerContext>, IMesaComandaBloqueadaRepository
    {
        public MesaComandaBloqueadaRepository(ConsumerContext context) : base(context)
        {
        }

        protected override Expression<Func<MESACOMANDABLOQUEADA, bool>> GetExpression(int id)
        {
            // NUMERO is both the key and the only column that SelecionarNumeros reads back.
            return r => r.NUMERO == id;
        }

        public List<int> SelecionarNumeros()
        {
            // This is an untracked projection of the numbers alone, in ascending order: blocked
            // 30, 4 and 12 return 4, 12, 30, and it gives an empty list when none are blocked.
            return Db.MESACOMANDABLOQUEADA.AsNoTracking().OrderBy(r => r.NUMERO).Select(r => r.NUMERO).ToList();
        }
    }
}
