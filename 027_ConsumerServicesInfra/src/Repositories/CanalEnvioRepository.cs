/*
 * Gives Entity Framework CRUD access to CANALENVIO rows, which use a short key, and adds nothing
 * beyond the key match to the inherited repository.
 */
using Consumer.ServiceAbstractions.Repositories;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using System.Linq.Expressions;

namespace Consumer.Services.Infra.Repositories
{
    public class CanalEnvioRepository : EFCrudRepository<CANALENVIO, short, ConsumerContext>, ICanalEnvioRepository
    {
        public CanalEnvioRepository(ConsumerContext context) :
            base(context)
        {
        }

        /// <summary>
        /// Builds the predicate that matches a row to the requested id through its CODIGO column.
        /// </summary>
        protected override Expression<System.Func<CANALENVIO, bool>> GetExpression(short id)
        {
            return r => r.CODIGO == id;
        }
    }
}
