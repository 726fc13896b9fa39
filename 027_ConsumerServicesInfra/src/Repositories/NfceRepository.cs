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
    /// <summary>Repository for the consumer invoices (NFC-e) of orders (NFCE), keyed by CODIGO; an order can have several.</summary>
    public class NfceRepository : EFCrudRepository<NFCE, long, ConsumerContext>, INfceRepository
    {
        public NfceRepository(ConsumerContext context) : base(context)
        {
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<NFCE, bool>> GetExpression(long id)
        {
            return r => r.CODIGO == id;
        }

        /// <summary>The order's invoices, oldest first.</summary>
        public IEnumerable<NFCE> ListarPedido(int codPedido)
        {
            return Db.NFCE.AsNoTracking().Where(r => r.PEDIDO == codPedido).OrderBy(r => r.CODIGO).ToList();
        }
    }
}
