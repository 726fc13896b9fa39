/*
 * Gives Entity Framework CRUD access to NOTIFICACAO rows keyed by an int CODIGO, relying on the
 * base repository for every operation except the key match.
 */
using Consumer.ServiceAbstractions.Repositories;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using System.Linq.Expressions;

namespace Consumer.Services.Infra.Repositories
{
    public class NotificacaoRepository : EFCrudRepository<NOTIFICACAO, int, ConsumerContext>, INotificacaoRepository
    {
        public NotificacaoRepository(ConsumerContext context) : 
            base(context)
        {
        }

        protected override Expression<System.Func<NOTIFICACAO, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }
    }
}
