/*
 * Fits the generic EF CRUD repository to CONFIGICMS rows, which are found by comparing a short key
 * against CODIGO.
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
    /// Repository for ICMS settings (CONFIGICMS), keyed by CODIGO.
    /// </summary>
    public class ConfigIcmsRepository : EFCrudRepository<CONFIGICMS, short, ConsumerContext>, IConfigIcmsRepository
    {
        /// <summary>
        /// No NewCondition is assigned here, unlike the int-keyed repositories that test for a
        /// CODIGO of 0.
        /// </summary>
        public ConfigIcmsRepository(ConsumerContext context) : base(context)
        {
        }

        protected override Expression<Func<CONFIGICMS, bool>> GetExpression(short id)
        {
            // GetExpression(3) yields a filter that matches only the row whose CODIGO is 3.
            return r => r.CODIGO == id;
        }
    }
}
