/*
 * Reads and writes CONFIGESTACAO rows keyed by an int CODIGO. It adds two untracked lookups by
 * group and parameter name: one limited to a single station and one across every station.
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
    public class ConfigEstacaoRepository : EFCrudRepository<CONFIGESTACAO, int, ConsumerContext>, IConfigEstacaoRepository
    {
        public ConfigEstacaoRepository(ConsumerContext context) : 
            base(context)
        {
        }

        protected override Expression<System.Func<CONFIGESTACAO, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        /// <summary>
        /// Returns null when no row has that station, group and parameter; with several matches, no
        /// ordering is given, so whichever row the database yields first is returned.
        /// </summary>
        public CONFIGESTACAO Selecionar(short codEstacao, string grupo, string parametro)
        {
            return dbSet.AsNoTracking().Where(r => r.CODIGOESTACAO == codEstacao && r.GRUPO == grupo && r.PARAMETRO == parametro).FirstOrDefault();
        }

        public IEnumerable<CONFIGESTACAO> Listar(string grupo, string parametro)
        {
            // Yields an empty list rather than null when nothing matches.
            return dbSet.AsNoTracking().Where(r => r.GRUPO == grupo && r.PARAMETRO == parametro).ToList();
        }
    }
}
