/*
 * Gives CRUD access to NOTIFICACAOLEITURA rows keyed by CODIGO, plus a query that returns the ids
 * of the rows linked to one notification.
 */
using Consumer.ServiceAbstractions.Repositories;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Consumer.Services.Infra.Repositories
{
    public class NotificacaoLeituraRepository : EFCrudRepository<NOTIFICACAOLEITURA, int, ConsumerContext>, INotificacaoLeituraRepository
    {
        public NotificacaoLeituraRepository(ConsumerContext context) : 
            base(context)
        {
        }

        protected override Expression<System.Func<NOTIFICACAOLEITURA, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        public IEnumerable<int> ListarCodigosPorNotificacao(int codNotificacao)
        {
            Expression<System.Func<NOTIFICACAOLEITURA, bool>> condition =
                (r) => r.CODIGONOTIFICACAO == codNotificacao;

            // Projecting to CODIGO means only the ids are fetched, not whole entities; a
            // notification with no rows yields an empty list.
            return Db.NOTIFICACAOLEITURA.AsNoTracking().Where(condition).Select(r => r.CODIGO).ToList();
        }
    }
}
