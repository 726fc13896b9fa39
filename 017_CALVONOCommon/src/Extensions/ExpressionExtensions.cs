/*
 * And and Or both go through Combinar, which rewrites the right lambda's body onto the left
 * lambda's parameter using TrocaParametro and then joins the two bodies.
 */
using System;
using System.Linq.Expressions;

namespace CALVONO.Common.Extensions
{
    /// <summary>
    /// Combines filter lambdas into one lambda over a single parameter, so LINQ to Entities can
    /// still translate the result. A null side is ignored (the other side is returned).
    /// </summary>
    public static class ExpressionExtensions
    {
        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
        {
            return Combinar(left, right, Expression.AndAlso);
        }

        public static Expression<Func<T, bool>> Or<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
        {
            return Combinar(left, right, Expression.OrElse);
        }

        private static Expression<Func<T, bool>> Combinar<T>(Expression<Func<T, bool>> left, Expression<Func<T, bool>> right,
            Func<Expression, Expression, BinaryExpression> operador)
        {
            if (left == null)
                return right;
            if (right == null)
                return left;

            // The result declares only the left parameter, so the right body must be rewritten
            // onto it; otherwise it would refer to a parameter no lambda declares.
            var parametro = left.Parameters[0];
            // Example: x => x.A > 0 combined by And with y => y.B == 1 gives x => x.A > 0 && x.B
            // == 1.
            var corpoDireito = new TrocaParametro(right.Parameters[0], parametro).Visit(right.Body);

            return Expression.Lambda<Func<T, bool>>(operador(left.Body, corpoDireito), parametro);
        }

        private class TrocaParametro : ExpressionVisitor
        {
            private readonly ParameterExpression de;
            private readonly ParameterExpression para;

            public TrocaParametro(ParameterExpression de, ParameterExpression para)
            {
                this.de = de;
                this.para = para;
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                // Nodes are matched by reference, so only the right lambda's own parameter is
                // swapped and any other parameter stays as it is.
                return node == de ? para : base.VisitParameter(node);
            }
        }
    }
}
