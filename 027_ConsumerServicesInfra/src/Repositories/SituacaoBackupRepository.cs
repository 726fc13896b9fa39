/*
 * Gives CRUD access to backup-state rows over ConsumerContext through the shared base repository.
 * Its only logic of its own is the CODIGO key predicate.
 */
using System;
using System.Linq.Expressions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Repositories;

namespace Consumer.Services.Infra.Repositories
{
    /// <summary>
    /// Repository for backup states (SITUACAOBACKUP), keyed by CODIGO.
    /// </summary>
    public class SituacaoBackupRepository : EFCrudRepository<SITUACAOBACKUP, int, ConsumerContext>, ISituacaoBackupRepository
    {
        /// <summary>
        /// The constructor sets no NewCondition, so the base class's own setting stays in place.
        /// </summary>
        public SituacaoBackupRepository(ConsumerContext context) : base(context)
        {
        }

        protected override Expression<Func<SITUACAOBACKUP, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }
    }
}
