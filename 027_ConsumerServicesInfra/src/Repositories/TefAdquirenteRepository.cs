/*
 * Gives CRUD access to TEF acquirer rows over ConsumerContext through the shared base repository.
 * It supplies the CODIGO key predicate and a NewCondition for rows not yet saved.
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
    /// Repository for TEF acquirers (TEFADQUIRENTE), keyed by CODIGO.
    /// </summary>
    public class TefAdquirenteRepository : EFCrudRepository<TEFADQUIRENTE, int, ConsumerContext>, ITefAdquirenteRepository
    {
        public TefAdquirenteRepository(ConsumerContext context) : base(context)
        {
            // NewCondition matches acquirers whose CODIGO is still 0, the default of an int key
            // that has not been assigned.
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<TEFADQUIRENTE, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }
    }
}
