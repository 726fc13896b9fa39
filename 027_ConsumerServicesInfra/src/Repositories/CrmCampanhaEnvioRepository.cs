/*
 * Counts CRMCAMPANHAENVIO rows per campaign, on top of the int-keyed EF CRUD base.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Repositories;

namespace Consumer.Services.Infra.Repositories
{
    public class CrmCampanhaEnvioRepository : EFCrudRepository<CRMCAMPANHAENVIO, int, ConsumerContext>, ICrmCampanhaEnvioRepository
    {
        public CrmCampanhaEnvioRepository(ConsumerContext context)
            : base(context)
        {
        }

        protected override Expression<Func<CRMCAMPANHAENVIO, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        public int ContarEnviado(int codCampanha)
        {
            // Count runs in the database and returns 0 for a campaign with no rows. No DATADELETE
            // filter applies here.
            return Db.CRMCAMPANHAENVIO.Where(r => r.CODIGOCRMCAMPANHA == codCampanha).Count<CALVONO.Consumer.Data.Entities.CRMCAMPANHAENVIO>();
        }
    }
}
