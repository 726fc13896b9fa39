/*
 * Contract that returns a connection source inside a response, with or without options given by
 * the caller.
 */
using Consumer.CommonObjects.Responses;

namespace Consumer.Common.Db
{
	public interface IDbConnectionBuilder
	{	
		SingleResponse<DbConnectionSource> GetConnection();
		SingleResponse<DbConnectionSource> GetConnection(IDbConnectionOptions options);
	}
}
