using System;
using System.Linq.Expressions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Repositories;

namespace Consumer.Services.Infra.Repositories
{
    /// <summary>
    /// Repository for UTM data of orders (one per order) (PEDIDOUTM), keyed by CODIGOPEDIDO.
    /// </summary>
    public class PedidoUtmRepository : EFCrudRepository<PEDIDOUTM, int, ConsumerContext>, IPedidoUtmRepository
    {
        public PedidoUtmRepository(ConsumerContext context) : base(context)
        {
        }

        protected override Expression<Func<PEDIDOUTM, bool>> GetExpression(int id)
        {
            return r => r.CODIGOPEDIDO == id;
        }
    }
}
