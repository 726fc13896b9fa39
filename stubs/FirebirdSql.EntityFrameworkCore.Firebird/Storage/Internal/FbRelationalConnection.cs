// Stands in for FirebirdSql.EntityFrameworkCore.Firebird's relational connection: opens
// FirebirdSql.Data.FirebirdClient connections for EF Core.
using System.Data.Common;
using FirebirdSql.Data.FirebirdClient;
using Microsoft.EntityFrameworkCore.Storage;

namespace FirebirdSql.EntityFrameworkCore.Firebird.Storage.Internal;

public class FbRelationalConnection(RelationalConnectionDependencies dependencies) : RelationalConnection(dependencies)
{
    protected override DbConnection CreateDbConnection() => new FbConnection(GetValidatedConnectionString());
}
