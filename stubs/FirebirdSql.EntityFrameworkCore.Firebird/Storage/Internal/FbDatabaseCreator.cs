// Stands in for FirebirdSql.EntityFrameworkCore.Firebird's database creator: creates, drops and
// probes Firebird databases through FirebirdSql.Data.FirebirdClient.
using FirebirdSql.Data.FirebirdClient;
using Microsoft.EntityFrameworkCore.Storage;

namespace FirebirdSql.EntityFrameworkCore.Firebird.Storage.Internal;

public class FbDatabaseCreator(RelationalDatabaseCreatorDependencies dependencies, IRelationalConnection connection)
    : RelationalDatabaseCreator(dependencies)
{
    public override bool Exists()
    {
        try
        {
            using var probe = new FbConnection(connection.ConnectionString);
            probe.Open();
            return true;
        }
        catch (FbException)
        {
            return false;
        }
    }

    public override void Create() => FbConnection.CreateDatabase(connection.ConnectionString);

    public override void Delete()
    {
        FbConnection.ClearAllPools();
        FbConnection.DropDatabase(connection.ConnectionString);
    }

    public override bool HasTables()
    {
        using var probe = new FbConnection(connection.ConnectionString);
        probe.Open();
        using var command = probe.CreateCommand();
        command.CommandText = "SELECT COUNT(*) FROM RDB$RELATIONS WHERE COALESCE(RDB$SYSTEM_FLAG, 0) = 0 AND RDB$VIEW_BLR IS NULL";
        return Convert.ToInt64(command.ExecuteScalar()) > 0;
    }
}
