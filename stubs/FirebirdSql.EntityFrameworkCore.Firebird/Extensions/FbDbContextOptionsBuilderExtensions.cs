// Stands in for FirebirdSql.EntityFrameworkCore.Firebird's UseFirebird options-builder extensions
// (the EF Core provider for Firebird, not served by any registry here).
using System.Data.Common;
using FirebirdSql.EntityFrameworkCore.Firebird.Infrastructure;
using FirebirdSql.EntityFrameworkCore.Firebird.Infrastructure.Internal;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Microsoft.EntityFrameworkCore;

public static class FbDbContextOptionsBuilderExtensions
{
    public static DbContextOptionsBuilder UseFirebird(this DbContextOptionsBuilder optionsBuilder, string? connectionString, Action<FbDbContextOptionsBuilder>? fbOptionsAction = null)
    {
        var extension = (FbOptionsExtension)GetOrCreateExtension(optionsBuilder).WithConnectionString(connectionString);
        return Apply(optionsBuilder, extension, fbOptionsAction);
    }

    public static DbContextOptionsBuilder UseFirebird(this DbContextOptionsBuilder optionsBuilder, DbConnection connection, Action<FbDbContextOptionsBuilder>? fbOptionsAction = null)
    {
        var extension = (FbOptionsExtension)GetOrCreateExtension(optionsBuilder).WithConnection(connection);
        return Apply(optionsBuilder, extension, fbOptionsAction);
    }

    public static DbContextOptionsBuilder<TContext> UseFirebird<TContext>(this DbContextOptionsBuilder<TContext> optionsBuilder, string? connectionString, Action<FbDbContextOptionsBuilder>? fbOptionsAction = null)
        where TContext : DbContext
        => (DbContextOptionsBuilder<TContext>)UseFirebird((DbContextOptionsBuilder)optionsBuilder, connectionString, fbOptionsAction);

    public static DbContextOptionsBuilder<TContext> UseFirebird<TContext>(this DbContextOptionsBuilder<TContext> optionsBuilder, DbConnection connection, Action<FbDbContextOptionsBuilder>? fbOptionsAction = null)
        where TContext : DbContext
        => (DbContextOptionsBuilder<TContext>)UseFirebird((DbContextOptionsBuilder)optionsBuilder, connection, fbOptionsAction);

    private static DbContextOptionsBuilder Apply(DbContextOptionsBuilder optionsBuilder, FbOptionsExtension extension, Action<FbDbContextOptionsBuilder>? fbOptionsAction)
    {
        ((IDbContextOptionsBuilderInfrastructure)optionsBuilder).AddOrUpdateExtension(extension);
        var coreExtension = optionsBuilder.Options.FindExtension<CoreOptionsExtension>() ?? new CoreOptionsExtension();
        ((IDbContextOptionsBuilderInfrastructure)optionsBuilder).AddOrUpdateExtension(RelationalOptionsExtension.WithDefaultWarningConfiguration(coreExtension));
        var fbBuilder = new FbDbContextOptionsBuilder(optionsBuilder);
        // Firebird caps an IN list at 1500 items and has no JSON table functions: lists are inlined as literals.
        fbBuilder.TranslateParameterizedCollectionsToConstants();
        fbOptionsAction?.Invoke(fbBuilder);
        return optionsBuilder;
    }

    private static FbOptionsExtension GetOrCreateExtension(DbContextOptionsBuilder optionsBuilder)
        => optionsBuilder.Options.FindExtension<FbOptionsExtension>() ?? new FbOptionsExtension();
}
