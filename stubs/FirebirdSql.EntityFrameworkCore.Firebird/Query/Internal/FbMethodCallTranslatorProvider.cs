// Stands in for FirebirdSql.EntityFrameworkCore.Firebird's method translators: the string and
// Math methods the ComandaApp queries use, in Firebird 3 functions.
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;

namespace FirebirdSql.EntityFrameworkCore.Firebird.Query.Internal;

public class FbMethodCallTranslatorProvider : RelationalMethodCallTranslatorProvider
{
    public FbMethodCallTranslatorProvider(RelationalMethodCallTranslatorProviderDependencies dependencies) : base(dependencies)
        => AddTranslators([new FbStringMethodTranslator(dependencies.SqlExpressionFactory), new FbMathTranslator(dependencies.SqlExpressionFactory)]);
}

public class FbStringMethodTranslator(ISqlExpressionFactory sql) : IMethodCallTranslator
{
    public virtual SqlExpression? Translate(SqlExpression? instance, MethodInfo method, IReadOnlyList<SqlExpression> arguments, IDiagnosticsLogger<DbLoggerCategory.Query> logger)
    {
        if (method.DeclaringType != typeof(string)) return null;

        if (instance == null)
        {
            if (method.Name == nameof(string.IsNullOrWhiteSpace) && arguments.Count == 1)
                return sql.OrElse(sql.IsNull(arguments[0]),
                    sql.Equal(Function("TRIM", arguments[0]), sql.Constant("", arguments[0].TypeMapping)));
            return null;
        }

        var parameters = method.GetParameters();
        // Only these methods are translated here. Others, such as Substring, Replace or IndexOf,
        // give null in this stub, unlike the real provider, which has translators for them.
        switch (method.Name)
        {
            case nameof(string.ToLower) when parameters.Length == 0:
                return Function("LOWER", instance);
            case nameof(string.ToUpper) when parameters.Length == 0:
                return Function("UPPER", instance);
            case nameof(string.Trim) when parameters.Length == 0:
                return Function("TRIM", instance);
            case nameof(string.Contains) when parameters.Length == 1 && parameters[0].ParameterType == typeof(string):
            {
                var (text, pattern) = Infer(instance, arguments[0]);
                return sql.GreaterThan(
                    sql.Function("POSITION", [pattern, text], true, [true, true], typeof(int)),
                    sql.Constant(0));
            }
            case nameof(string.StartsWith) when parameters.Length == 1 && parameters[0].ParameterType == typeof(string):
            {
                var (text, pattern) = Infer(instance, arguments[0]);
                return sql.Equal(
                    sql.Function("LEFT", [text, CharLength(pattern)], true, [true, true], typeof(string), text.TypeMapping),
                    pattern);
            }
            case nameof(string.EndsWith) when parameters.Length == 1 && parameters[0].ParameterType == typeof(string):
            {
                var (text, pattern) = Infer(instance, arguments[0]);
                return sql.Equal(
                    sql.Function("RIGHT", [text, CharLength(pattern)], true, [true, true], typeof(string), text.TypeMapping),
                    pattern);
            }
        }
        return null;
    }

    private SqlExpression Function(string name, SqlExpression argument)
        => sql.Function(name, [argument], true, [true], typeof(string), argument.TypeMapping);

    private SqlExpression CharLength(SqlExpression argument)
        => sql.Function("CHAR_LENGTH", [argument], true, [true], typeof(int));

    private (SqlExpression, SqlExpression) Infer(SqlExpression instance, SqlExpression argument)
    {
        var mapping = ExpressionExtensions.InferTypeMapping(instance, argument);
        return (sql.ApplyTypeMapping(instance, mapping), sql.ApplyTypeMapping(argument, mapping));
    }
}

public class FbMathTranslator(ISqlExpressionFactory sql) : IMethodCallTranslator
{
    public virtual SqlExpression? Translate(SqlExpression? instance, MethodInfo method, IReadOnlyList<SqlExpression> arguments, IDiagnosticsLogger<DbLoggerCategory.Query> logger)
    {
        if (method.DeclaringType != typeof(Math)) return null;
        var value = arguments.Count > 0 ? arguments[0] : null;
        if (value == null) return null;
        // Only Round and Abs are translated in this stub. Ceiling, Floor, Sqrt, Power and the rest
        // give null here, unlike the real provider, which maps them to Firebird functions.
        switch (method.Name)
        {
            case nameof(Math.Round) when arguments.Count == 1:
                return sql.Function("ROUND", [value, sql.Constant(0)], true, [true, true], method.ReturnType, value.TypeMapping);
            case nameof(Math.Round) when arguments.Count == 2 && arguments[1].Type == typeof(int):
                return sql.Function("ROUND", [value, arguments[1]], true, [true, true], method.ReturnType, value.TypeMapping);
            case nameof(Math.Abs) when arguments.Count == 1:
                return sql.Function("ABS", [value], true, [true], method.ReturnType, value.TypeMapping);
        }
        return null;
    }
}
