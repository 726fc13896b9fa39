using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;

namespace ComandaApp.Infrastructure.Repositories;

/// <summary>
/// ExecuteUpdate that also hands back the value written to one column: the rows affected plus the
/// value its SetProperty call writes, also when the filter left no row to update (so the caller can
/// write it itself).
/// </summary>
public static class ExecuteUpdateExtensions
{
    public static async Task<(int RowsAffected, TResult Value)> ExecuteUpdateWithReturnValueAsync<TSource, TSetters, TResult>(
        this IQueryable<TSource> source,
        Expression<Func<UpdateSettersBuilder<TSource>, TSetters>> setPropertyCalls,
        Expression<Func<TSource, TResult>> returning,
        CancellationToken cancellationToken = default)
    {
        var apply = setPropertyCalls.Compile();
        var rowsAffected = await source.ExecuteUpdateAsync(setters => apply(setters), cancellationToken);

        // The returned column's new value is the one its SetProperty call writes.
        var member = (StripConvert(returning.Body) as MemberExpression)?.Member;
        foreach (var call in SetPropertyCalls(setPropertyCalls.Body))
        {
            if (StripQuote(call.Arguments[0]) is LambdaExpression { Body: var property }
                && (StripConvert(property) as MemberExpression)?.Member == member
                && StripQuote(call.Arguments[1]) is not LambdaExpression)
            {
                var value = Expression.Lambda(Expression.Convert(call.Arguments[1], typeof(object))).Compile().DynamicInvoke();
                return (rowsAffected, (TResult)value!);
            }
        }
        return (rowsAffected, default!);
    }

    private static IEnumerable<MethodCallExpression> SetPropertyCalls(Expression expression)
    {
        switch (expression)
        {
            case MethodCallExpression { Method.Name: "SetProperty" } call:
                foreach (var inner in SetPropertyCalls(call.Object!)) yield return inner;
                yield return call;
                break;
            case NewExpression newExpression:
                foreach (var argument in newExpression.Arguments)
                    foreach (var inner in SetPropertyCalls(argument)) yield return inner;
                break;
        }
    }

    private static Expression StripQuote(Expression expression)
        => expression is UnaryExpression { NodeType: ExpressionType.Quote } quote ? quote.Operand : expression;

    private static Expression StripConvert(Expression expression)
        => expression is UnaryExpression { NodeType: ExpressionType.Convert } convert ? convert.Operand : expression;
}
