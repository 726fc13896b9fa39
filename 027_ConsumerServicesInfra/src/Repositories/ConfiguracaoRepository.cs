/*
 * Gives CRUD access to CONFIGURACAO rows, whose key is the string PARAMETRO rather than a number.
 */
using Consumer.ServiceAbstractions.Repositories;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using System.Linq;
using System.Linq.Expressions;

namespace Consumer.Services.Infra.Repositories
{
    public class ConfiguracaoRepository : EFCrudRepository<CONFIGURACAO, string, ConsumerContext>, IConfiguracaoRepository
    {
        public ConfiguracaoRepository(ConsumerContext context) :
            base(context)
        {
        }

        protected override Expression<System.Func<CONFIGURACAO, bool>> GetExpression(string id)
        {
            return r => r.PARAMETRO == id;
        }

        /// <summary>
        /// Uses the same match as the key predicate, but reads without tracking, so edits to the
        /// returned object are not saved unless it is attached again; returns null when the
        /// parameter is absent.
        /// </summary>
        public CONFIGURACAO SelecionarConfiguracao(string parametro)
        {
            return dbSet.AsNoTracking().Where(r => r.PARAMETRO == parametro).FirstOrDefault();
        }
    }
}
