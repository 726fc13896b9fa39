/*
 * Gives fiscal XML rows, keyed by a long CODIGO, the generic CRUD base, adding only the key
 * predicate.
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
    /// Repository for fiscal XML files (NFXML), keyed by CODIGO.
    /// </summary>
    public class NFXmlRepository : EFCrudRepository<NFXML, long, ConsumerContext>, INFXmlRepository
    {
        /// <summary>
        /// No NewCondition is set here, unlike in NfceRepository and NfeRepository.
        /// </summary>
        public NFXmlRepository(ConsumerContext context) : base(context)
        {
        }

        /// <summary>
        /// This is the key predicate: id 40 gives r.CODIGO == 40.
        /// </summary>
        protected override Expression<Func<NFXML, bool>> GetExpression(long id)
        {
            return r => r.CODIGO == id;
        }
    }
}
