/*
 * Gives CRUD access to CONTASPAGAR rows keyed by an int CODIGO, with no queries of its own.
 */
using Consumer.ServiceAbstractions.Repositories;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using System.Linq.Expressions;

namespace Consumer.Services.Infra.Repositories
{
    public class ContaPagarRepository : EFCrudRepository<CONTASPAGAR, int, ConsumerContext>, IContaPagarRepository
    {
        public ContaPagarRepository(ConsumerContext context) : 
            base(context)
        {
            // Gives the base repository a test for entries whose CODIGO is still 0, the default of
            // the int key.
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<System.Func<CONTASPAGAR, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }
    }
}
