// Stands in for FirebirdSql.EntityFrameworkCore.Firebird's member translators: string.Length and
// the server clock, in Firebird 3 functions.
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;

namespace FirebirdSql.EntityFrameworkCore.Firebird.Query.Internal;

public class FbMemberTranslatorProvider : RelationalMemberTranslatorProvider
{
    public FbMemberTranslatorProvider(RelationalMemberTranslatorProviderDependencies dependencies) : base(dependencies)
        => AddTranslators([new FbMemberTranslator(dependencies.SqlExpressionFactory)]);
}

public class FbMemberTranslator(ISqlExpressionFactory sql) : IMemberTranslator
{
    public virtual SqlExpression? Translate(SqlExpression? instance, MemberInfo member, Type returnType, IDiagnosticsLogger<DbLoggerCategory.Query> logger)
    {
        if (member.DeclaringType == typeof(string) && member.Name == nameof(string.Length) && instance != null)
            return sql.Function("CHAR_LENGTH", [instance], true, [true], returnType);
        // Date parts such as Year or Month are not translated in this stub (they give null),
        // unlike the real provider, which reads them with EXTRACT.
        if (member.DeclaringType == typeof(DateTime) && instance == null)
        {
            if (member.Name == nameof(DateTime.Now)) return sql.Fragment("LOCALTIMESTAMP", typeof(DateTime));
            if (member.Name == nameof(DateTime.Today)) return sql.Fragment("CAST(CURRENT_DATE AS TIMESTAMP)", typeof(DateTime));
        }
        return null;
    }
}
