/*
 * Plugs APPS rows into the generic CRUD base, keyed by the string NOMEAPPMENU. The constructor
 * sets no NewCondition, so only the key predicate is supplied.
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
    /// Repository for menu apps (APPS), keyed by NOMEAPPMENU.
    /// </summary>
    public class AppRepository : EFCrudRepository<APPS, string, ConsumerContext>, IAppRepository
    {
        public AppRepository(ConsumerContext context) : base(context)
        {
        }

        protected override Expression<Func<APPS, bool>> GetExpression(string id)
        {
            // Matches on the whole menu name by equality, so a different or partial name matches
            // no row.
            return r => r.NOMEAPPMENU == id;
        }
    }
}
