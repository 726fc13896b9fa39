using System;
using System.Linq;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Consumer.Data.Context;
using Consumer.CommonObjects.Logging;
using Consumer.ServiceAbstractions.Repositories;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.Infra.Repositories
{
    /// <summary>Checks on the database connection.</summary>
    public class UtilRepository : EFRepository<ConsumerContext>, IUtilRepository
    {
        public UtilRepository(ConsumerContext context) : base(context)
        {
        }

        /// <summary>
        /// Runs a trivial query on the context's connection; false, with the error logged, when the
        /// database cannot be reached.
        /// </summary>
        public bool TestarConexao(ILogger logger)
        {
            try
            {
                return Db.Database.SqlQuery<int>("select 1 from rdb$database").First() == 1;
            }
            catch (Exception ex)
            {
                logger?.WriteException(ex);
                return false;
            }
        }
    }
}
