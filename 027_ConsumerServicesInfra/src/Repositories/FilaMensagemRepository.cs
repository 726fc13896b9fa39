/*
 * Fits the generic EF CRUD repository to FILAMENSAGEM rows, which are found by the string key ID.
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
    /// Repository for message queue entries (FILAMENSAGEM), keyed by ID.
    /// </summary>
    public class FilaMensagemRepository : EFCrudRepository<FILAMENSAGEM, string, ConsumerContext>, IFilaMensagemRepository
    {
        /// <summary>
        /// No NewCondition is assigned, so there is no zero-code test for this string-keyed entity.
        /// </summary>
        public FilaMensagemRepository(ConsumerContext context) : base(context)
        {
        }

        protected override Expression<Func<FILAMENSAGEM, bool>> GetExpression(string id)
        {
            // The filter is exact equality on ID, written as an expression so that it can be
            // translated into the query.
            return r => r.ID == id;
        }
    }
}
