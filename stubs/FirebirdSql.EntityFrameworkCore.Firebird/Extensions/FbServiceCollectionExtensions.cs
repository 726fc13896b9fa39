// Stands in for FirebirdSql.EntityFrameworkCore.Firebird's service registration
// (AddEntityFrameworkFirebird): wires the provider's services into EF Core.
using FirebirdSql.EntityFrameworkCore.Firebird.Diagnostics.Internal;
using FirebirdSql.EntityFrameworkCore.Firebird.Infrastructure.Internal;
using FirebirdSql.EntityFrameworkCore.Firebird.Metadata.Conventions;
using FirebirdSql.EntityFrameworkCore.Firebird.Migrations.Internal;
using FirebirdSql.EntityFrameworkCore.Firebird.Query.Internal;
using FirebirdSql.EntityFrameworkCore.Firebird.Storage.Internal;
using FirebirdSql.EntityFrameworkCore.Firebird.Update.Internal;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Conventions.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;

namespace Microsoft.Extensions.DependencyInjection;

public static class FbServiceCollectionExtensions
{
    public static IServiceCollection AddEntityFrameworkFirebird(this IServiceCollection serviceCollection)
    {
        // This stub registers fewer services than the real provider, which also adds its own
        // annotation providers and options. Whatever is not listed falls back to the relational
        // defaults that TryAddCoreServices adds.
        new EntityFrameworkRelationalServicesBuilder(serviceCollection)
            .TryAdd<LoggingDefinitions, FbLoggingDefinitions>()
            .TryAdd<IDatabaseProvider, DatabaseProvider<FbOptionsExtension>>()
            .TryAdd<IRelationalTypeMappingSource, FbTypeMappingSource>()
            .TryAdd<ISqlGenerationHelper, FbSqlGenerationHelper>()
            .TryAdd<IProviderConventionSetBuilder, FbConventionSetBuilder>()
            .TryAdd<IMigrationsSqlGenerator, FbMigrationsSqlGenerator>()
            .TryAdd<IRelationalDatabaseCreator, FbDatabaseCreator>()
            .TryAdd<IHistoryRepository, FbHistoryRepository>()
            .TryAdd<IUpdateSqlGenerator, FbUpdateSqlGenerator>()
            .TryAdd<IModificationCommandBatchFactory, FbModificationCommandBatchFactory>()
            .TryAdd<IRelationalConnection, FbRelationalConnection>()
            .TryAdd<IQuerySqlGeneratorFactory, FbQuerySqlGeneratorFactory>()
            .TryAdd<IMethodCallTranslatorProvider, FbMethodCallTranslatorProvider>()
            .TryAdd<IMemberTranslatorProvider, FbMemberTranslatorProvider>()
            .TryAddCoreServices();
        return serviceCollection;
    }
}
