/*
 * Wraps one IDbConnection to run Dapper queries, opening the connection on demand before each
 * query.
 */
using System.Data;
using FirebirdSql.Data.FirebirdClient;

namespace ComandaApp.Infrastructure.Persistence.Extensions;

public class ConfigureDapper(IDbConnection connection)
{
    private readonly IDbConnection _connection = connection;

    private async Task EnsureConnectionIsOpenAsync()
    {
        if (_connection.State != ConnectionState.Open)
        {
            // Firebird connections open asynchronously; any other provider falls back to the
            // blocking Open.
            if (_connection is FbConnection fbConnection)
            {
                await fbConnection.OpenAsync();
            }
            else
            {
                _connection.Open();
            }
        }
    }

    public async Task<IEnumerable<T>> QueryAsync<T>(string sql, object? param = null)
    {
        await EnsureConnectionIsOpenAsync();
        // Because the connection is already open, it stays open after the query for later calls.
        return await Dapper.SqlMapper.QueryAsync<T>(_connection, sql, param);
    }
}
