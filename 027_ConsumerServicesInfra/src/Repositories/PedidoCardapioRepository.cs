using System;
using System.Linq.Expressions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Repositories;

namespace Consumer.Services.Infra.Repositories
{
    /// <summary>
    /// Repository for digital-menu data of orders (one per order) (PEDIDOCARDAPIO), keyed by CODIGOPEDIDO.
    /// </summary>
    public class PedidoCardapioRepository : EFCrudRepository<PEDIDOCARDAPIO, int, ConsumerContext>, IPedidoCardapioRepository
    {
        public PedidoCardapioRepository(ConsumerContext context) : base(context)
        {
        }

        protected override Expression<Func<PEDIDOCARDAPIO, bool>> GetExpression(int id)
        {
            return r => r.CODIGOPEDIDO == id;
        }
    }
}
