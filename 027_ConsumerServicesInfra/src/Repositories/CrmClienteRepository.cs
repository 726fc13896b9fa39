/*
 * Gives CRMCLIENTE the generic int-keyed EF CRUD operations and adds only the key predicate.
 */
using System;
using System.Linq.Expressions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Repositories;

namespace Consumer.Services.Infra.Repositories
{
    public class CrmClienteRepository : EFCrudRepository<CRMCLIENTE, int, ConsumerContext>, ICrmClienteRepository
    {
        public CrmClienteRepository(ConsumerContext context)
            : base(context)
        {
        }

        protected override Expression<Func<CRMCLIENTE, bool>> GetExpression(int id)
        {
            // A row matches when CODIGO equals the given id.
            return r => r.CODIGO == id;
        }
    }
}
