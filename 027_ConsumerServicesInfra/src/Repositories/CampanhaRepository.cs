/*
 * Queries CAMPANHA rows through the int-keyed EF CRUD base, and treats rows with DATADELETE set as
 * absent. A campaign counts as active when its STATUS equals TextosFidelidade.CampanhaAtiva.
 * VerificarAtiva tests whether any such row exists. ListarCodigo returns codes in ascending order,
 * with or without that status test.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using Consumer.Utils.Extensions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Repositories;
using Consumer.ServiceAbstractions.Services.Promocoes;

namespace Consumer.Services.Infra.Repositories
{
    public class CampanhaRepository : EFCrudRepository<CAMPANHA, int, ConsumerContext>, ICampanhaRepository
    {
        public CampanhaRepository(ConsumerContext context)
            : base(context)
        {
            // Same zero-key predicate as in the CAMPANHAEXTRATO repository: a CODIGO of 0
            // satisfies it.
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<CAMPANHA, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        public bool VerificarAtiva()
        {
            System.Linq.Expressions.Expression<System.Func<CALVONO.Consumer.Data.Entities.CAMPANHA, bool>> expressao = r => r.DATADELETE == null && r.STATUS == Consumer.ServiceAbstractions.Services.Promocoes.TextosFidelidade.CampanhaAtiva;
            // Any becomes an existence check in the database, so no rows are loaded; it gives
            // false when nothing matches.
            return Db.CAMPANHA.Any(expressao);
        }

        public IEnumerable<int> ListarCodigo(bool apenasAtivos)
        {
            System.Linq.Expressions.Expression<System.Func<CALVONO.Consumer.Data.Entities.CAMPANHA, bool>> expressao = r => r.DATADELETE == null;
            if (apenasAtivos)
            {
                // The STATUS condition is added through the And extension only when apenasAtivos
                // is true. Otherwise every row with null DATADELETE counts, whatever its STATUS.
                expressao = expressao.And(r => r.STATUS == Consumer.ServiceAbstractions.Services.Promocoes.TextosFidelidade.CampanhaAtiva);
            }
            return Db.CAMPANHA.AsNoTracking<CALVONO.Consumer.Data.Entities.CAMPANHA>().Where(expressao).OrderBy(r => r.CODIGO).Select(r => r.CODIGO).ToList<int>();
        }
    }
}
