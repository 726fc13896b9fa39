/*
 * Gives general log entries, keyed by a long CODIGO, the generic CRUD base; the only behaviour
 * added is the key predicate.
 */
using System;
using System.Linq.Expressions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Repositories;

namespace Consumer.Services.Infra.Repositories
{
    /// <summary>
    /// Repository for general log entries (LOGGERAL), keyed by CODIGO.
    /// </summary>
    public class LogGeralRepository : EFCrudRepository<LOGGERAL, long, ConsumerContext>, ILogGeralRepository
    {
        /// <summary>
        /// Unlike LogRepository, this constructor sets no NewCondition.
        /// </summary>
        public LogGeralRepository(ConsumerContext context) : base(context)
        {
        }

        /// <summary>
        /// Matches one entry by its long key, so ids above the int range still work.
        /// </summary>
        protected override Expression<Func<LOGGERAL, bool>> GetExpression(long id)
        {
            return r => r.CODIGO == id;
        }
    }
}
