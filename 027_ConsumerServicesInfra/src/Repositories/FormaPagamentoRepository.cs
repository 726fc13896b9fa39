/*
 * Fits the generic EF CRUD repository to FORMASPAGAMENTO rows, with a zero-code test and a lookup
 * by the int key CODIGO.
 */
using System;
using System.Linq.Expressions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Repositories;

namespace Consumer.Services.Infra.Repositories
{
    /// <summary>
    /// Repository for payment methods (FORMASPAGAMENTO), keyed by CODIGO.
    /// </summary>
    public class FormaPagamentoRepository : EFCrudRepository<FORMASPAGAMENTO, int, ConsumerContext>, IFormaPagamentoRepository
    {
        public FormaPagamentoRepository(ConsumerContext context) : base(context)
        {
            // NewCondition is true only when the payment method's CODIGO is 0.
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<FORMASPAGAMENTO, bool>> GetExpression(int id)
        {
            // GetExpression(2) yields a filter for CODIGO 2 that can be composed into the
            // translated query.
            return r => r.CODIGO == id;
        }
    }
}
