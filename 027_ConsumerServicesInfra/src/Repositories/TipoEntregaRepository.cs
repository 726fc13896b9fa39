/*
 * Gives CRUD access to delivery-type rows over ConsumerContext through the shared base repository.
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
    /// Repository for delivery types (TIPOENTREGA), keyed by CODIGO.
    /// </summary>
    public class TipoEntregaRepository : EFCrudRepository<TIPOENTREGA, int, ConsumerContext>, ITipoEntregaRepository
    {
        /// <summary>
        /// The constructor sets no NewCondition, so the base class's own setting stays in place.
        /// </summary>
        public TipoEntregaRepository(ConsumerContext context) : base(context)
        {
        }

        protected override Expression<Func<TIPOENTREGA, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }
    }
}
