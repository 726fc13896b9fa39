/*
 * Fits the generic EF CRUD repository to HISTORICOBACKUP rows and adds a read of the single most
 * recent backup entry.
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
    /// <summary>Repository for the backup history (HISTORICOBACKUP).</summary>
    public class HistoricoBackupRepository : EFCrudRepository<HISTORICOBACKUP, int, ConsumerContext>, IHistoricoBackupRepository
    {
        public HistoricoBackupRepository(ConsumerContext context) : base(context)
        {
            // NewCondition holds only for entries whose CODIGO is 0.
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<HISTORICOBACKUP, bool>> GetExpression(int id)
        {
            // Key filter on CODIGO, kept as an expression tree.
            return r => r.CODIGO == id;
        }

        /// <summary>The most recent entry (latest DATAHORA); null when there is none.</summary>
        public HISTORICOBACKUP SelecionarUltimo()
        {
            // Rows are sorted by DATAHORA from newest to oldest, and ties are broken by the higher
            // CODIGO. If codes 4 and 6 share the latest DATAHORA, entry 6 is returned. The result
            // is read without change tracking, and an empty table gives null.
            return Db.HISTORICOBACKUP.AsNoTracking().OrderByDescending(r => r.DATAHORA).ThenByDescending(r => r.CODIGO).FirstOrDefault();
        }
    }
}
