/*
 * Fits the generic EF CRUD repository to CONFIGLOCAL rows, which are found by the string key
 * MAQUINAID rather than a numeric code.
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
    /// Repository for per-machine settings (CONFIGLOCAL), keyed by MAQUINAID.
    /// </summary>
    public class ConfigLocalRepository : EFCrudRepository<CONFIGLOCAL, string, ConsumerContext>, IConfigLocalRepository
    {
        /// <summary>
        /// No NewCondition is assigned, so this string-keyed repository has no zero-code test.
        /// </summary>
        public ConfigLocalRepository(ConsumerContext context) : base(context)
        {
        }

        protected override Expression<Func<CONFIGLOCAL, bool>> GetExpression(string id)
        {
            // The filter is an exact equality on MAQUINAID, written as an expression so it can run
            // as part of the query.
            return r => r.MAQUINAID == id;
        }
    }
}
