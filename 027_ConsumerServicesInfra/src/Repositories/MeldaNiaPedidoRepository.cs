/*
 * Reads the MeldaNia orders tied to a local order through CODIGOPEDIDOCONSUMER, while
 * CODIGOPEDIDOMELDANIA serves as the key. Both queries allow several rows per local order and sort
 * them by the MeldaNia number, ascending.
 */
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
    /// <summary>Repository for the orders received from MeldaNia (MELDANIAPEDIDO), keyed by its order number.</summary>
    public class MeldaNiaPedidoRepository : EFCrudRepository<MELDANIAPEDIDO, long, ConsumerContext>, IMeldaNiaPedidoRepository
    {
        public MeldaNiaPedidoRepository(ConsumerContext context) : base(context)
        {
        }

        protected override Expression<Func<MELDANIAPEDIDO, bool>> GetExpression(long id)
        {
            // The key here is the MeldaNia order number, not the local order code.
            return r => r.CODIGOPEDIDOMELDANIA == id;
        }

        public IEnumerable<long> ListarCodigoPorPedido(int codPedido)
        {
            // The query is untracked and returns only the numbers, ascending; it gives an empty
            // list when the local order has none.
            return Db.MELDANIAPEDIDO.AsNoTracking()
                .Where(r => r.CODIGOPEDIDOCONSUMER == codPedido)
                .OrderBy(r => r.CODIGOPEDIDOMELDANIA)
                .Select(r => r.CODIGOPEDIDOMELDANIA)
                .ToList();
        }

        /// <summary>The MeldaNia order of the local order, tracked; null when there is none.</summary>
        public MELDANIAPEDIDO SelecionarPedido(int codPedido)
        {
            // With several matches the lowest MeldaNia number wins: rows 902 and 901 give 901.
            return Db.MELDANIAPEDIDO.Where(r => r.CODIGOPEDIDOCONSUMER == codPedido).OrderBy(r => r.CODIGOPEDIDOMELDANIA).FirstOrDefault();
        }
    }
}
