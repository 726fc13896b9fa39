/*
 * Links orders to delivery groups, with each row found by CODIGOPEDIDO. One query reads an order's
 * group, and the other lists a group's orders in SEQUENCIA order.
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
    /// <summary>Repository for the delivery group of each order (PEDIDOGRUPOENTREGA), keyed by the order.</summary>
    public class PedidoGrupoEntregaRepository : EFCrudRepository<PEDIDOGRUPOENTREGA, int, ConsumerContext>, IPedidoGrupoEntregaRepository
    {
        public PedidoGrupoEntregaRepository(ConsumerContext context) : base(context)
        {
        }

        protected override Expression<Func<PEDIDOGRUPOENTREGA, bool>> GetExpression(int id)
        {
            return r => r.CODIGOPEDIDO == id;
        }

        public int? SelecionarCodigoGrupoEntrega(int codPedido)
        {
            // The cast to int? makes FirstOrDefault return null for an order with no group, rather
            // than 0.
            return Db.PEDIDOGRUPOENTREGA.Where(r => r.CODIGOPEDIDO == codPedido).Select(r => (int?)r.CODIGOGRUPOENTREGA).FirstOrDefault();
        }

        /// <summary>The group's orders in delivery sequence.</summary>
        public IEnumerable<int> ListarCodigoPedido(int codGrupoEntrega)
        {
            // ThenBy on the order code puts ties in SEQUENCIA in a fixed order: rows (seq 2, order
            // 10), (seq 1, order 12) and (seq 1, order 11) give 11, 12, 10.
            return Db.PEDIDOGRUPOENTREGA
                .Where(r => r.CODIGOGRUPOENTREGA == codGrupoEntrega)
                .OrderBy(r => r.SEQUENCIA).ThenBy(r => r.CODIGOPEDIDO)
                .Select(r => r.CODIGOPEDIDO)
                .ToList();
        }
    }
}
