// Stands in for FirebirdSql.EntityFrameworkCore.Firebird's update SQL generator:
// INSERT ... RETURNING for generated values; UPDATE/DELETE without RETURNING unless values are
// read back (Firebird 3 answers RETURNING with one row even when no row matched, so the row count
// checks concurrency instead).
using System.Text;
using Microsoft.EntityFrameworkCore.Update;

namespace FirebirdSql.EntityFrameworkCore.Firebird.Update.Internal;

public class FbUpdateSqlGenerator(UpdateSqlGeneratorDependencies dependencies) : UpdateSqlGenerator(dependencies)
{
    public override ResultSetMapping AppendUpdateOperation(StringBuilder commandStringBuilder, IReadOnlyModificationCommand command, int commandPosition, out bool requiresTransaction)
    {
        if (command.ColumnModifications.Any(o => o.IsRead))
            return base.AppendUpdateOperation(commandStringBuilder, command, commandPosition, out requiresTransaction);

        requiresTransaction = false;
        var writeOperations = command.ColumnModifications.Where(o => o.IsWrite).ToList();
        var conditionOperations = command.ColumnModifications.Where(o => o.IsCondition).ToList();
        AppendUpdateCommand(commandStringBuilder, command.TableName, command.Schema, writeOperations, [], conditionOperations, appendReturningOneClause: false);
        return ResultSetMapping.NoResults;
    }

    public override ResultSetMapping AppendDeleteOperation(StringBuilder commandStringBuilder, IReadOnlyModificationCommand command, int commandPosition, out bool requiresTransaction)
    {
        if (command.ColumnModifications.Any(o => o.IsRead))
            return base.AppendDeleteOperation(commandStringBuilder, command, commandPosition, out requiresTransaction);

        requiresTransaction = false;
        var conditionOperations = command.ColumnModifications.Where(o => o.IsCondition).ToList();
        AppendDeleteCommand(commandStringBuilder, command.TableName, command.Schema, [], conditionOperations, appendReturningOneClause: false);
        return ResultSetMapping.NoResults;
    }

    // Firebird has no batch headers (SET NOCOUNT etc.).
    public override void AppendBatchHeader(StringBuilder commandStringBuilder) { }

    public override void AppendNextSequenceValueOperation(StringBuilder commandStringBuilder, string name, string? schema)
    {
        commandStringBuilder.Append("NEXT VALUE FOR ");
        SqlGenerationHelper.DelimitIdentifier(commandStringBuilder, name);
    }

    public override void AppendObtainNextSequenceValueOperation(StringBuilder commandStringBuilder, string name, string? schema)
    {
        commandStringBuilder.Append("SELECT ");
        AppendNextSequenceValueOperation(commandStringBuilder, name, schema);
        commandStringBuilder.Append(" FROM RDB$DATABASE");
    }
}
