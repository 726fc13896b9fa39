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
    /// <summary>Repository for the delivery data of orders (DELIVERY), one row per order, keyed by CODIGOPEDIDO.</summary>
    public class DeliveryRepository : EFCrudRepository<DELIVERY, int, ConsumerContext>, IDeliveryRepository
    {
        public DeliveryRepository(ConsumerContext context) : base(context)
        {
        }

        protected override Expression<Func<DELIVERY, bool>> GetExpression(int id)
        {
            return r => r.CODIGOPEDIDO == id;
        }

        /// <summary>The delivery of the order, tracked; null when the order is no delivery.</summary>
        public DELIVERY Selecionar(int codPedido)
        {
            return Db.DELIVERY.FirstOrDefault(r => r.CODIGOPEDIDO == codPedido);
        }
    }
}
