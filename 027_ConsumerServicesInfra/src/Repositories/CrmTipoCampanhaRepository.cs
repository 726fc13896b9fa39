/*
 * Gives CRMTIPOCAMPANHA the generic EF CRUD operations with a short key and adds only the key
 * predicate.
 */
using System;
using System.Linq.Expressions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Repositories;

namespace Consumer.Services.Infra.Repositories
{
    public class CrmTipoCampanhaRepository : EFCrudRepository<CRMTIPOCAMPANHA, short, ConsumerContext>, ICrmTipoCampanhaRepository
    {
        public CrmTipoCampanhaRepository(ConsumerContext context)
            : base(context)
        {
        }

        protected override Expression<Func<CRMTIPOCAMPANHA, bool>> GetExpression(short id)
        {
            // As in the other Crm repositories, the constructor sets no NewCondition; this CODIGO
            // match is all that is supplied.
            return r => r.CODIGO == id;
        }
    }
}
