using System;
using System.Linq.Expressions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories.Crud;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.Infra.Repositories
{
    /// <summary>Repository for the stored emission data of the fiscal notes (NFINFO), keyed by CODIGO.</summary>
    public class NFInfoRepository : EFCrudRepository<NFINFO, long, ConsumerContext>
    {
        public NFInfoRepository(ConsumerContext context) : base(context)
        {
            NewCondition = r => r.CODIGO == 0;
        }

        protected override Expression<Func<NFINFO, bool>> GetExpression(long id)
        {
            return r => r.CODIGO == id;
        }
    }
}
