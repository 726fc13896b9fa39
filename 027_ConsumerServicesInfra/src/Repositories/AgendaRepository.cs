/*
 * Plugs AGENDA rows into the generic CRUD base with a short key on CODIGO. Unlike the int-keyed
 * repositories here, its constructor sets no NewCondition.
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
    /// Repository for schedules (AGENDA), keyed by CODIGO.
    /// </summary>
    public class AgendaRepository : EFCrudRepository<AGENDA, short, ConsumerContext>, IAgendaRepository
    {
        public AgendaRepository(ConsumerContext context) : base(context)
        {
        }

        protected override Expression<Func<AGENDA, bool>> GetExpression(short id)
        {
            // Compares the short key with CODIGO, so GetExpression(3) matches only the row with
            // CODIGO 3.
            return r => r.CODIGO == id;
        }
    }
}
