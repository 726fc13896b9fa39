/*
 * Gives CRUD access to POS terminal rows over ConsumerContext and treats rows with a zero CODIGO
 * as new. It adds one read-only query for the active terminals linked to the CNPJ.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Repositories;

namespace Consumer.Services.Infra.Repositories
{
    /// <summary>Repository for the POS card terminals (POS).</summary>
    public class PosRepository : EFCrudRepository<POS, int, ConsumerContext>, IPosRepository
    {
        public PosRepository(ConsumerContext context) : base(context)
        {
            // NewCondition matches rows whose CODIGO is still 0, the default of an int key that
            // has not been assigned.
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<POS, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        /// <summary>The active terminals linked to the establishment's CNPJ (CIENTEVINCULADOCNPJ = 1), by name.</summary>
        public IEnumerable<POS> ListarVinculados()
        {
            // The rows come back detached, so edits to them are not saved through this context.
            // Rows with DATADELETE set are left out.
            return Db.POS.AsNoTracking()
                .Where(r => r.DATADELETE == null && r.CIENTEVINCULADOCNPJ == 1)
                .OrderBy(r => r.NOME)
                .ToList();
        }
    }
}
