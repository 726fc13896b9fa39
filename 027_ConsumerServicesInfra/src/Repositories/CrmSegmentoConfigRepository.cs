/*
 * Extends the int-keyed EF CRUD base for CRMSEGMENTOCONFIG with a lookup of all configuration rows
 * for one segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Repositories;

namespace Consumer.Services.Infra.Repositories
{
    public class CrmSegmentoConfigRepository : EFCrudRepository<CRMSEGMENTOCONFIG, int, ConsumerContext>, ICrmSegmentoConfigRepository
    {
        public CrmSegmentoConfigRepository(ConsumerContext context)
            : base(context)
        {
        }

        protected override Expression<Func<CRMSEGMENTOCONFIG, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        public IEnumerable<CRMSEGMENTOCONFIG> SelecionarPorSegmento(short codSegmento)
        {
            // The segment code is a short, matching the short key of CRMSEGMENTO. ToList runs the
            // query at once and returns tracked entities, or an empty list when the segment has
            // none.
            return Db.CRMSEGMENTOCONFIG.Where(r => r.CODIGOCRMSEGMENTO == codSegmento).ToList<CALVONO.Consumer.Data.Entities.CRMSEGMENTOCONFIG>();
        }
    }
}
