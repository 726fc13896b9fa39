/*
 * Gives CRUD access to CONFIGURACAOTEXTO rows keyed by an int CODIGO, plus an untracked lookup by
 * parameter name.
 */
using Consumer.ServiceAbstractions.Repositories;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using System.Linq;
using System.Linq.Expressions;

namespace Consumer.Services.Infra.Repositories
{
    public class ConfiguracaoTextoRepository : EFCrudRepository<CONFIGURACAOTEXTO, int, ConsumerContext>, IConfiguracaoTextoRepository
    {
        public ConfiguracaoTextoRepository(ConsumerContext context) :
            base(context)
        {
        }

        protected override Expression<System.Func<CONFIGURACAOTEXTO, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        public CONFIGURACAOTEXTO SelecionarParametro(string parametro)
        {
            // The key is CODIGO, so PARAMETRO is searched with a filter; if several rows share a
            // parameter, whichever the database returns first wins, and null means none exist.
            return dbSet.AsNoTracking().Where(r => r.PARAMETRO == parametro).FirstOrDefault();
        }
    }
}
