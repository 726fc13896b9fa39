/*
 * Pairs a connection string with the options describing that connection.
 */
using System.Data.SqlClient;

namespace Consumer.Common.Db
{
	public class DbConnectionSource
    {        
        public string ConnectionString { get; set; }
        public IDbConnectionOptions ConnectionOptions { get; set; }
    }
}
