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
    /// Repository for the print requests of orders (PEDIDOIMPRESSAO); a request is pending until
    /// PROCESSADOEM is set.
    /// </summary>
    public class PedidoImpressaoRepository : EFCrudRepository<PEDIDOIMPRESSAO, int, ConsumerContext>, IPedidoImpressaoRepository
    {
        public PedidoImpressaoRepository(ConsumerContext context) : base(context)
        {
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<PEDIDOIMPRESSAO, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        /// <summary>The order's print requests, tracked, in the order they were made.</summary>
        public IEnumerable<PEDIDOIMPRESSAO> ListarPedido(int codPedido, bool apenasPendentes)
        {
            return Db.PEDIDOIMPRESSAO
                .Where(r => r.CODIGOPEDIDO == codPedido && (!apenasPendentes || r.PROCESSADOEM == null))
                .OrderBy(r => r.INSERIDOEM).ThenBy(r => r.CODIGO)
                .ToList();
        }
    }
}
