// Stands in for FirebirdSql.EntityFrameworkCore.Firebird's SQL generation helper: double-quoted
// identifiers as mapped (Firebird has no schemas), one statement per command.
using System.Text;
using Microsoft.EntityFrameworkCore.Storage;

namespace FirebirdSql.EntityFrameworkCore.Firebird.Storage.Internal;

public class FbSqlGenerationHelper(RelationalSqlGenerationHelperDependencies dependencies) : RelationalSqlGenerationHelper(dependencies)
{
    // Firebird's DSQL takes exactly one statement per command, without a terminator.
    public override string StatementTerminator => "";

    public override string DelimitIdentifier(string name, string? schema) => DelimitIdentifier(name);

    public override void DelimitIdentifier(StringBuilder builder, string name, string? schema) => DelimitIdentifier(builder, name);
}
