using System.Diagnostics;
using Consumer.Common.Db;

namespace CALVONO.Consumer.Data.Context
{
    /// <summary>
    /// Builds the ConsumerContext the services and units of work use from the database access
    /// settings: its connection string and provider; WriteLog sends EF's SQL log to the trace.
    /// </summary>
    public static class ContextBuilder
    {
        public static ConsumerContext CreateContext(DbAccessSettings settings)
        {
            var context = new ConsumerContext(settings.ConnectionString, settings.ProviderName);
            if (settings.WriteLog)
                context.Database.Log = texto => Trace.Write(texto);
            return context;
        }
    }
}
