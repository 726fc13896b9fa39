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
    /// <summary>Repository for the orders received from iFood (IFOODPEDIDO), keyed by the iFood order code.</summary>
    public class IFoodPedidoRepository : EFCrudRepository<IFOODPEDIDO, string, ConsumerContext>, IIFoodPedidoRepository
    {
        public IFoodPedidoRepository(ConsumerContext context) : base(context)
        {
        }

        protected override Expression<Func<IFOODPEDIDO, bool>> GetExpression(string id)
        {
            return r => r.CODIGOPEDIDOIFOOD == id;
        }

        /// <summary>The iFood codes of the orders linked to the local order.</summary>
        public IEnumerable<string> ListarCodigoPorPedido(int codPedido)
        {
            return Db.IFOODPEDIDO.AsNoTracking()
                .Where(r => r.CODIGOPEDIDOCONSUMER == codPedido)
                .OrderBy(r => r.DATAINSERT)
                .Select(r => r.CODIGOPEDIDOIFOOD)
                .ToList();
        }
    }
}
