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
    /// <summary>
    /// Repository for the events of iFood orders (IFOODPEDIDOEVENTO); an event is keyed by the
    /// iFood order code and its insertion time, looked up here by the order code.
    /// </summary>
    public class IFoodPedidoEventoRepository : EFCrudRepository<IFOODPEDIDOEVENTO, string, ConsumerContext>, IIFoodPedidoEventoRepository
    {
        public IFoodPedidoEventoRepository(ConsumerContext context) : base(context)
        {
        }

        protected override Expression<Func<IFOODPEDIDOEVENTO, bool>> GetExpression(string id)
        {
            return r => r.CODIGOPEDIDOIFOOD == id;
        }

        /// <summary>The order's events in the order they arrived.</summary>
        public IEnumerable<IFOODPEDIDOEVENTO> Listar(string referencia)
        {
            return Db.IFOODPEDIDOEVENTO.AsNoTracking()
                .Where(r => r.CODIGOPEDIDOIFOOD == referencia)
                .OrderBy(r => r.DATAINSERT)
                .ToList();
        }
    }
}
