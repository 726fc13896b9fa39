// Stands in for FbConnectionFactory of the EntityFramework.Firebird package (no registry serves it):
// the EF6 default connection factory that makes FbConnections.
using System.Data.Common;
using System.Data.Entity.Infrastructure;
using FirebirdSql.Data.FirebirdClient;

namespace EntityFramework.Firebird
{
    public class FbConnectionFactory : IDbConnectionFactory
    {
        /// <summary>
        /// A connection string is used as given; a bare name (what EF passes for a context without one)
        /// is taken as the database.
        /// </summary>
        public DbConnection CreateConnection(string nameOrConnectionString)
        {
            return new FbConnection(nameOrConnectionString.Contains("=")
                ? nameOrConnectionString
                : new FbConnectionStringBuilder { Database = nameOrConnectionString }.ToString());
        }
    }
}
