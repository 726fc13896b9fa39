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
    /// <summary>Repository for the invoices (NF-e) of orders (NFE), keyed by CODIGO; an order can have several.</summary>
    public class NfeRepository : EFCrudRepository<NFE, long, ConsumerContext>, INfeRepository
    {
        public NfeRepository(ConsumerContext context) : base(context)
        {
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<NFE, bool>> GetExpression(long id)
        {
            return r => r.CODIGO == id;
        }

        /// <summary>The order's invoices, oldest first.</summary>
        public IEnumerable<NFE> ListarPedido(int codPedido)
        {
            return Db.NFE.AsNoTracking().Where(r => r.CODIGOPEDIDO == codPedido).OrderBy(r => r.CODIGO).ToList();
        }
    }
}
