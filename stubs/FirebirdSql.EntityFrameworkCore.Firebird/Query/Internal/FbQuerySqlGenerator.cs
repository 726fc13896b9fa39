// Stands in for FirebirdSql.EntityFrameworkCore.Firebird's query SQL generator: Firebird 3 SQL
// (FROM RDB$DATABASE for table-less selects, OFFSET/FETCH, || concatenation, MOD, typed
// parameters where Firebird cannot infer their type, "= 1" after a SMALLINT bool column standing as
// a condition).
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;
using FirebirdSql.EntityFrameworkCore.Firebird.Storage.Internal;

namespace FirebirdSql.EntityFrameworkCore.Firebird.Query.Internal;

public class FbQuerySqlGeneratorFactory(QuerySqlGeneratorDependencies dependencies) : IQuerySqlGeneratorFactory
{
    public virtual QuerySqlGenerator Create() => new FbQuerySqlGenerator(dependencies);
}

public class FbQuerySqlGenerator(QuerySqlGeneratorDependencies dependencies) : QuerySqlGenerator(dependencies)
{
    private bool _castParameters;
    // Set while a value is written (select list, operands, arguments, orderings); otherwise an
    // expression stands as a condition (WHERE, ON, AND/OR/NOT).
    private bool _inValue;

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
        => InContext(sqlBinaryExpression.OperatorType is not (ExpressionType.AndAlso or ExpressionType.OrElse),
            () => VisitOperands(sqlBinaryExpression));

    private Expression VisitOperands(SqlBinaryExpression sqlBinaryExpression)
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
        => InContext(true, () => WithTypedParameters(() => base.VisitProjection(projectionExpression)));

    protected override Expression VisitSqlFunction(SqlFunctionExpression sqlFunctionExpression)
        => InContext(true, () => WithTypedParameters(() => base.VisitSqlFunction(sqlFunctionExpression)));

    protected override Expression VisitCase(CaseExpression caseExpression)
        => InContext(true, () => WithTypedParameters(() => base.VisitCase(caseExpression)));

    protected override Expression VisitOrdering(OrderingExpression orderingExpression)
        => InContext(true, () => base.VisitOrdering(orderingExpression));

    protected override void GenerateIn(InExpression inExpression, bool negated)
        => InContext(true, () => { base.GenerateIn(inExpression, negated); return inExpression; });

    protected override void GenerateLike(LikeExpression likeExpression, bool negated)
        => InContext(true, () => { base.GenerateLike(likeExpression, negated); return likeExpression; });

    // The schema keeps bool properties as SMALLINT 0/1, which Firebird takes as a value only.
    protected override Expression VisitColumn(ColumnExpression columnExpression)
    {
        base.VisitColumn(columnExpression);
        if (!_inValue && columnExpression.TypeMapping is FbSmallIntBoolTypeMapping) Sql.Append(" = 1");
        return columnExpression;
    }

    protected override Expression VisitSqlUnary(SqlUnaryExpression sqlUnaryExpression)
        => InContext(sqlUnaryExpression.OperatorType != ExpressionType.Not || sqlUnaryExpression.Type != typeof(bool),
            () => VisitTypedUnary(sqlUnaryExpression));

    private Expression VisitTypedUnary(SqlUnaryExpression sqlUnaryExpression)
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
        var value = _inValue;
        _castParameters = false;
        _inValue = false;
        var result = base.VisitSelect(selectExpression);
        _castParameters = cast;
        _inValue = value;
        return result;
    }

    private Expression InContext(bool inValue, Func<Expression> visit)
    {
        var value = _inValue;
        _inValue = inValue;
        try { return visit(); }
        finally { _inValue = value; }
    }

    private Expression WithTypedParameters(Func<Expression> visit)
    {
        var cast = _castParameters;
        _castParameters = true;
        try { return visit(); }
        finally { _castParameters = cast; }
    }
}
