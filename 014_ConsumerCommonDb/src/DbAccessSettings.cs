/*
 * Database access settings: only the constructor sets the connection string, while the provider
 * name and log flag stay writable.
 */
namespace Consumer.Common.Db
{
	public class DbAccessSettings
    {
        public string ConnectionString { get; private set; }
        public string ProviderName { get; set; }        
        public bool WriteLog { get; set; }

        public DbAccessSettings(string connectionString)
        {
            ConnectionString = connectionString;
        }
    }
}
