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
    /// Repository for the payments planned for an order (PAGAMENTOSPREVISTOS), e.g. the ones an
    /// app order brings; a planned payment is carried out when DATAEFETIVACAO is set.
    /// </summary>
    public class PagamentoPrevistoRepository : EFCrudRepository<PAGAMENTOSPREVISTOS, int, ConsumerContext>, IPagamentoPrevistoRepository
    {
        public PagamentoPrevistoRepository(ConsumerContext context) : base(context)
        {
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<PAGAMENTOSPREVISTOS, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }

        /// <summary>The order's planned payments that are not deleted, tracked.</summary>
        public IEnumerable<PAGAMENTOSPREVISTOS> ListarPedido(int codPedido, bool apenasNaoEfetivados)
        {
            return Db.PAGAMENTOSPREVISTOS
                .Where(r => r.CODIGOPEDIDO == codPedido && r.DATADELETE == null && (!apenasNaoEfetivados || r.DATAEFETIVACAO == null))
                .OrderBy(r => r.CODIGO)
                .ToList();
        }
    }
}
