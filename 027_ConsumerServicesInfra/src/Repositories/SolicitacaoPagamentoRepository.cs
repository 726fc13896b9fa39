/*
 * Gives CRUD access to payment-request rows over ConsumerContext through the shared base
 * repository. It supplies the CODIGO key predicate and a NewCondition for rows not yet saved.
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
    /// Repository for payment requests (SOLICITACAOPAGAMENTO), keyed by CODIGO.
    /// </summary>
    public class SolicitacaoPagamentoRepository : EFCrudRepository<SOLICITACAOPAGAMENTO, int, ConsumerContext>, ISolicitacaoPagamentoRepository
    {
        public SolicitacaoPagamentoRepository(ConsumerContext context) : base(context)
        {
            // Rows whose CODIGO is still 0, the default of an int key, satisfy NewCondition.
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<SOLICITACAOPAGAMENTO, bool>> GetExpression(int id)
        {
            return r => r.CODIGO == id;
        }
    }
}
