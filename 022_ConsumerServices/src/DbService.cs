/*
 * Reads the current date and time from the database server with a raw SQL query. If the query
 * fails, it falls back to the local clock. Both constructors pass the logger, and either settings
 * or an existing context, straight to ServiceContext.
 */
using Consumer.Common.Db;
using Consumer.CommonObjects.Logging;
using Consumer.Db.Firebird.EF;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Consumer.Data.Context;
using System;
using System.Data.Entity;
using System.Linq;
namespace Consumer.Services
{
    public class DbService : ServiceContext
    {
        public DbService(ILogger logger, DbAccessSettings settings)
            : base(logger, settings)
        {
        }

        public DbService(ILogger logger, ConsumerContext context)
            : base(logger, context)
        {
        }

        public DateTime ObterDataHoraServidor()
        {
            DateTime result;
            try
            {
                var sql = "SELECT CURRENT_TIMESTAMP as DataHora FROM Config;";

                // If Config has no rows, FirstOrDefault returns DateTime.MinValue instead of
                // throwing, so the local-clock fallback is not used in that case.
                result = this.Db.Database.SqlQuery<DateTime>(sql).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Logger?.WriteError(ex, "Ocorreu um erro ao obter a data/hora do servidor.");
                // The error is logged but not rethrown, so callers get a value either way and
                // cannot tell server time from local time.
                result = DateTime.Now;
            }


            return result;

        }
    }
}
