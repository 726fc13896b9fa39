/*
 * Gives CRMSTATUSCAMPANHA the generic EF CRUD operations with a short key and adds nothing else.
 */
using System;
using System.Linq.Expressions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Repositories;

namespace Consumer.Services.Infra.Repositories
{
    public class CrmStatusCampanhaRepository : EFCrudRepository<CRMSTATUSCAMPANHA, short, ConsumerContext>, ICrmStatusCampanhaRepository
    {
        public CrmStatusCampanhaRepository(ConsumerContext context)
            : base(context)
        {
        }

        protected override Expression<Func<CRMSTATUSCAMPANHA, bool>> GetExpression(short id)
        {
            // A row matches on CODIGO. The key type is short, so a caller holding an int variable
            // must cast it first.
            return r => r.CODIGO == id;
        }
    }
}
