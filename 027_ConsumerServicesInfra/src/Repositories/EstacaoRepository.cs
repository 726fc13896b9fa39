/*
 * Gives Entity Framework CRUD access to ESTACAO rows, whose key is a short CODIGO; every operation
 * comes from the inherited base.
 */
using Consumer.ServiceAbstractions.Repositories;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using System.Linq.Expressions;

namespace Consumer.Services.Infra.Repositories
{
    public class EstacaoRepository : EFCrudRepository<ESTACAO, short, ConsumerContext>, IEstacaoRepository
    {
        public EstacaoRepository(ConsumerContext context) : 
            base(context)
        {
        }

        /// <summary>
        /// The short id is compared with CODIGO inside the expression that EF translates.
        /// </summary>
        protected override Expression<System.Func<ESTACAO, bool>> GetExpression(short id)
        {
            return r => r.CODIGO == id;
        }
    }
}
