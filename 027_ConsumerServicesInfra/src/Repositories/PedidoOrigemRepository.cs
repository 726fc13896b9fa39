/*
 * Gives Entity Framework CRUD access to order-origin rows over ConsumerContext through the shared
 * base repository. Its only logic of its own is the key predicate.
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
    /// Repository for order origins (PEDIDOORIGEM), keyed by CODIGO.
    /// </summary>
    public class PedidoOrigemRepository : EFCrudRepository<PEDIDOORIGEM, int, ConsumerContext>, IPedidoOrigemRepository
    {
        public PedidoOrigemRepository(ConsumerContext context) : base(context)
        {
        }

        protected override Expression<Func<PEDIDOORIGEM, bool>> GetExpression(int id)
        {
            // An id of 4 gives r => r.CODIGO == 4, which picks the one row keyed 4.
            return r => r.CODIGO == id;
        }
    }
}
