/*
 * Gives CRMSEGMENTO the generic EF CRUD operations with a short key and adds only the key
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
    public class CrmSegmentoRepository : EFCrudRepository<CRMSEGMENTO, short, ConsumerContext>, ICrmSegmentoRepository
    {
        public CrmSegmentoRepository(ConsumerContext context)
            : base(context)
        {
        }

        protected override Expression<Func<CRMSEGMENTO, bool>> GetExpression(short id)
        {
            // The short id is compared with CODIGO, so any key passed in must fit in a short, from
            // -32768 to 32767.
            return r => r.CODIGO == id;
        }
    }
}
