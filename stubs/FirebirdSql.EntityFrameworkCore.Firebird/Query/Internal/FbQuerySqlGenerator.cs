// Stands in for FirebirdSql.EntityFrameworkCore.Firebird's query SQL generator: Firebird 3 SQL
// (FROM RDB$DATABASE for table-less selects, OFFSET/FETCH, || concatenation, MOD, typed
// parameters where Firebird cannot infer their type).
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;

namespace FirebirdSql.EntityFrameworkCore.Firebird.Query.Internal;

public class FbQuerySqlGeneratorFactory(QuerySqlGeneratorDependencies dependencies) : IQuerySqlGeneratorFactory
{
    public virtual QuerySqlGenerator Create() => new FbQuerySqlGenerator(dependencies);
}

public class FbQuerySqlGenerator(QuerySqlGeneratorDependencies dependencies) : QuerySqlGenerator(dependencies)
{
    private bool _castParameters;

    protected override void GeneratePseudoFromClause() => Sql.AppendLine().Append("FROM RDB$DATABASE");

    protected override void GenerateLimitOffset(SelectExpression selectExpression)
    {
        // Firebird takes only literals or plain parameters here, never casts.
        var cast = _castParameters;
        _castParameters = false;
        if (selectExpression.Offset != null)
        {
            Sql.AppendLine().Append("OFFSET ");
            Visit(selectExpression.Offset);
            Sql.Append(" ROWS");
        }
        if (selectExpression.Limit != null)
        {
            Sql.AppendLine().Append(selectExpression.Offset != null ? "FETCH NEXT " : "FETCH FIRST ");
            Visit(selectExpression.Limit);
            Sql.Append(" ROWS ONLY");
        }
        _castParameters = cast;
    }

    protected override string GetOperator(SqlBinaryExpression binaryExpression)
        => binaryExpression.OperatorType == ExpressionType.Add && binaryExpression.Type == typeof(string)
            ? " || "
            : base.GetOperator(binaryExpression);

    protected override Expression VisitSqlBinary(SqlBinaryExpression sqlBinaryExpression)
    {
        if (sqlBinaryExpression.OperatorType == ExpressionType.Modulo)
        {
            Sql.Append("MOD(");
            Visit(sqlBinaryExpression.Left);
            Sql.Append(", ");
            Visit(sqlBinaryExpression.Right);
            Sql.Append(")");
            return sqlBinaryExpression;
        }
        return base.VisitSqlBinary(sqlBinaryExpression);
    }

    protected override Expression VisitProjection(ProjectionExpression projectionExpression)
        => WithTypedParameters(() => base.VisitProjection(projectionExpression));

    protected override Expression VisitSqlFunction(SqlFunctionExpression sqlFunctionExpression)
        => WithTypedParameters(() => base.VisitSqlFunction(sqlFunctionExpression));

    protected override Expression VisitCase(CaseExpression caseExpression)
        => WithTypedParameters(() => base.VisitCase(caseExpression));

    protected override Expression VisitSqlUnary(SqlUnaryExpression sqlUnaryExpression)
    {
        if (sqlUnaryExpression.OperatorType is ExpressionType.Equal or ExpressionType.NotEqual
            && sqlUnaryExpression.Operand is SqlParameterExpression)
            return WithTypedParameters(() => base.VisitSqlUnary(sqlUnaryExpression));
        return base.VisitSqlUnary(sqlUnaryExpression);
    }

    protected override Expression VisitSqlParameter(SqlParameterExpression sqlParameterExpression)
    {
        // Firebird has to know each parameter's type when it prepares the statement; where no column
        // gives it (select list, function arguments, CASE, IS NULL, a bare boolean) the parameter is cast.
        if ((_castParameters || sqlParameterExpression.Type == typeof(bool)) && sqlParameterExpression.TypeMapping is { } mapping)
        {
            Sql.Append("CAST(");
            base.VisitSqlParameter(sqlParameterExpression);
            Sql.Append(" AS ").Append(mapping.StoreType).Append(")");
            return sqlParameterExpression;
        }
        return base.VisitSqlParameter(sqlParameterExpression);
    }

    protected override Expression VisitSelect(SelectExpression selectExpression)
    {
        // A nested select starts a fresh context: its comparisons type their own parameters.
        var cast = _castParameters;
        _castParameters = false;
        var result = base.VisitSelect(selectExpression);
        _castParameters = cast;
        return result;
    }

    private Expression WithTypedParameters(Func<Expression> visit)
    {
        var cast = _castParameters;
        _castParameters = true;
        try { return visit(); }
        finally { _castParameters = cast; }
    }
}
