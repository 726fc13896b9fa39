// Stands in for FirebirdSql.EntityFrameworkCore.Firebird's batch factory: Firebird runs one
// statement per command, so every batch holds a single modification command.
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;

namespace FirebirdSql.EntityFrameworkCore.Firebird.Update.Internal;

public class FbModificationCommandBatchFactory(ModificationCommandBatchFactoryDependencies dependencies) : IModificationCommandBatchFactory
{
    public virtual ModificationCommandBatch Create() => new FbModificationCommandBatch(dependencies);
}

public class FbModificationCommandBatch(ModificationCommandBatchFactoryDependencies dependencies) : SingularModificationCommandBatch(dependencies)
{
    // A statement without RETURNING reports its rows through the reader's RecordsAffected;
    // one row is expected, anything else is a concurrency failure.
    protected override void Consume(RelationalDataReader reader)
    {
        if (ResultSetMappings.Count == 1 && ResultSetMappings[0] == ResultSetMapping.NoResults)
        {
            var affected = reader.DbDataReader.RecordsAffected;
            if (affected != 1) ThrowAggregateUpdateConcurrencyException(reader, 0, 1, Math.Max(affected, 0));
            return;
        }
        base.Consume(reader);
    }

    protected override async Task ConsumeAsync(RelationalDataReader reader, CancellationToken cancellationToken = default)
    {
        if (ResultSetMappings.Count == 1 && ResultSetMappings[0] == ResultSetMapping.NoResults)
        {
            var affected = reader.DbDataReader.RecordsAffected;
            if (affected != 1) await ThrowAggregateUpdateConcurrencyExceptionAsync(reader, 0, 1, Math.Max(affected, 0), cancellationToken);
            return;
        }
        await base.ConsumeAsync(reader, cancellationToken);
    }
}
