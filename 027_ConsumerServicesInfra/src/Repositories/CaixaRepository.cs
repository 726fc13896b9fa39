/*
 * Plugs CAIXA rows into the generic CRUD base, matching by the int column CODIGO and setting
 * NewCondition to a key of 0.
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
    /// Repository for cash registers (CAIXA), keyed by CODIGO.
    /// </summary>
    public class CaixaRepository : EFCrudRepository<CAIXA, int, ConsumerContext>, ICaixaRepository
    {
        public CaixaRepository(ConsumerContext context) : base(context)
        {
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<CAIXA, bool>> GetExpression(int id)
        {
            // GetExpression(4) yields a predicate that is true only for the CAIXA row whose CODIGO
            // is 4.
            return r => r.CODIGO == id;
        }
    }
}
