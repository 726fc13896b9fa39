/*
 * Reads and updates CRMCAMPANHAIMAGEM rows by campaign code through the int-keyed EF CRUD base.
 * SelecionarPorCampanha returns the full entity, tracked or not as the caller asks.
 * SelecionarMidiaPorCampanha reads only the key, file and media columns. AtualizarMidia writes
 * MEDIAID and MEDIAENVIADAEM with a direct SQL UPDATE, outside the change tracker.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Repositories;

namespace Consumer.Services.Infra.Repositories
{
    public class CrmCampanhaImagemRepository : EFCrudRepository<CRMCAMPANHAIMAGEM, int, ConsumerContext>, ICrmCampanhaImagemRepository
    {
        public CrmCampanhaImagemRepository(ConsumerContext context)
            : base(context)
        {
        }

        protected override Expression<Func<CRMCAMPANHAIMAGEM, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        public CRMCAMPANHAIMAGEM SelecionarPorCampanha(int codCampanha, bool track)
        {
            var consulta = Db.CRMCAMPANHAIMAGEM.Where(r => r.CODIGOCRMCAMPANHA == codCampanha);
            // When track is false, the entity is not attached, so SaveChanges on this context does
            // not save edits made to it.
            if (!track)
            {
                consulta = consulta.AsNoTracking<CALVONO.Consumer.Data.Entities.CRMCAMPANHAIMAGEM>();
            }
            return consulta.FirstOrDefault();
        }

        public CRMCAMPANHAIMAGEM SelecionarMidiaPorCampanha(int codCampanha)
        {
            // Projecting to an anonymous type reads only these six columns; the entity's other
            // properties are not fetched.
            var midia = (from r in Db.CRMCAMPANHAIMAGEM.AsNoTracking<CALVONO.Consumer.Data.Entities.CRMCAMPANHAIMAGEM>()
                         where r.CODIGOCRMCAMPANHA == codCampanha
                         select new
                         {
                             r.CODIGO,
                             r.CODIGOCRMCAMPANHA,
                             r.NOMEARQUIVO,
                             r.TIPOCONTEUDO,
                             r.MEDIAID,
                             r.MEDIAENVIADAEM
                         }).FirstOrDefault();
            if (midia == null)
            {
                return null;
            }
            // A new, untracked CRMCAMPANHAIMAGEM is built from the projection. Properties that are
            // not copied keep their default values.
            return new CRMCAMPANHAIMAGEM
            {
                CODIGO = midia.CODIGO,
                CODIGOCRMCAMPANHA = midia.CODIGOCRMCAMPANHA,
                NOMEARQUIVO = midia.NOMEARQUIVO,
                TIPOCONTEUDO = midia.TIPOCONTEUDO,
                MEDIAID = midia.MEDIAID,
                MEDIAENVIADAEM = midia.MEDIAENVIADAEM
            };
        }

        public int AtualizarMidia(int codCampanha, string mediaId, DateTime enviadaEm)
        {
            // The parameters bind in order to @p0, @p1 and @p2. Every row for the campaign is
            // updated, and the count of affected rows is returned: for example, 0 when the
            // campaign has no image row. Entities the context already tracks keep their old
            // values.
            return Db.Database.ExecuteSqlCommand("UPDATE CRMCAMPANHAIMAGEM SET MEDIAID=@p0, MEDIAENVIADAEM=@p1 WHERE CODIGOCRMCAMPANHA=@p2", mediaId, enviadaEm, codCampanha);
        }
    }
}
