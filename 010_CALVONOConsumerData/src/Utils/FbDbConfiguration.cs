using EntityFramework.Firebird;
using FirebirdSql.Data.FirebirdClient;
using System.Data.Entity;

namespace CALVONO.Consumer.Data.Utils
{
    /// <summary>
    /// EF picks up this configuration so that contexts in this assembly use the Firebird provider
    /// under the invariant name "FirebirdSql.Data.FirebirdClient".
    /// </summary>
    public class FbDbConfiguration : DbConfiguration
    {
        public FbDbConfiguration()
        {
            // Define the default connection factory used by DbContext implementations when 
            // a connection string or connection is passed to the DbContext constructor.
            this.SetDefaultConnectionFactory(new FbConnectionFactory());

            // Registers the database provider for a given invariant name.
            this.SetProviderServices(
                "FirebirdSql.Data.FirebirdClient",
                FbProviderServices.Instance);

            // Registers the database provider that is used by the base database connection class.
            this.SetProviderFactory(
                "FirebirdSql.Data.FirebirdClient",
                FirebirdClientFactory.Instance);
        }

    }
}
