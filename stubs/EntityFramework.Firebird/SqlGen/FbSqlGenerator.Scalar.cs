// Stands in for the SQL generator of the EntityFramework.Firebird package (no registry serves it):
// the scalar nodes of EF6 command trees (members, constants, parameters, predicates, arithmetic, CASE, CAST, LIKE, IN).
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;

namespace EntityFramework.Firebird.SqlGen
{
    internal sealed partial class FbSqlGenerator
    {
        public override Shape Visit(DbExpression e)
        {
            throw new NotSupportedException("Expressão não suportada: " + e.ExpressionKind);
        }

        public override Shape Visit(DbVariableReferenceExpression e)
        {
            for (var i = scope.Count - 1; i >= 0; i--)
                if (scope[i].Key == e.VariableName) return scope[i].Value;
            throw new InvalidOperationException("Variável fora de escopo: " + e.VariableName);
        }

        public override Shape Visit(DbPropertyExpression e)
        {
            if (e.Instance.Accept(this) is RowShape row) return row[e.Property.Name];
            throw new NotSupportedException("Propriedade de valor não estruturado: " + e.Property.Name);
        }

        public override Shape Visit(DbConstantExpression e)
        {
            return new ScalarShape(dml ? DmlParameter(e.Value, e.ResultType) : Literal(e.Value, e.ResultType), true);
        }

        public override Shape Visit(DbNullExpression e)
        {
            return new ScalarShape(dml ? "NULL" : "CAST(NULL AS " + CastType(e.ResultType) + ")", true);
        }

        public override Shape Visit(DbParameterReferenceExpression e)
        {
            return new ScalarShape("CAST(@" + e.ParameterName + " AS " + CastType(e.ResultType, true) + ")", true);
        }

        public override Shape Visit(DbNewInstanceExpression e)
        {
            if (e.ResultType.EdmType is CollectionType) return CollectionLiteral(e);
            var props = Properties(e.ResultType.EdmType);
            var row = new RowShape();
            for (var i = 0; i < e.Arguments.Count; i++) row.Add(props[i].Name, e.Arguments[i].Accept(this));
            return row;
        }

        public override Shape Visit(DbComparisonExpression e)
        {
            string op;
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Equals: op = " = "; break;
                case DbExpressionKind.NotEquals: op = " <> "; break;
                case DbExpressionKind.LessThan: op = " < "; break;
                case DbExpressionKind.LessThanOrEquals: op = " <= "; break;
                case DbExpressionKind.GreaterThan: op = " > "; break;
                case DbExpressionKind.GreaterThanOrEquals: op = " >= "; break;
                default: throw new NotSupportedException(e.ExpressionKind.ToString());
            }
            return new ScalarShape("(" + Operand(e.Left, e.Right) + op + Operand(e.Right, e.Left) + ")");
        }

        public override Shape Visit(DbArithmeticExpression e)
        {
            var args = e.Arguments;
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.UnaryMinus: return new ScalarShape("(- " + Sql(args[0]) + ")");
                case DbExpressionKind.Modulo: return new ScalarShape("MOD(" + Sql(args[0]) + ", " + Sql(args[1]) + ")");
                case DbExpressionKind.Plus: return Binary(args, " + ");
                case DbExpressionKind.Minus: return Binary(args, " - ");
                case DbExpressionKind.Multiply: return Binary(args, " * ");
                case DbExpressionKind.Divide: return Binary(args, " / ");
                default: throw new NotSupportedException(e.ExpressionKind.ToString());
            }
        }

        private ScalarShape Binary(IList<DbExpression> args, string op) =>
            new ScalarShape("(" + Sql(args[0]) + op + Sql(args[1]) + ")");

        public override Shape Visit(DbAndExpression e) => new ScalarShape("(" + Sql(e.Left) + " AND " + Sql(e.Right) + ")");

        public override Shape Visit(DbOrExpression e) => new ScalarShape("(" + Sql(e.Left) + " OR " + Sql(e.Right) + ")");

        public override Shape Visit(DbNotExpression e) => new ScalarShape("(NOT " + Sql(e.Argument) + ")");

        public override Shape Visit(DbIsNullExpression e)
        {
            var arg = e.Argument.Accept(this);
            if (arg is ScalarShape s) return new ScalarShape("(" + s.Sql + " IS NULL)");
            return new ScalarShape("(" + string.Join(" AND ", SqlSelect.Leaves(arg).Select(l => l.Value.Sql + " IS NULL")) + ")");
        }

        public override Shape Visit(DbLikeExpression e)
        {
            var sql = "(" + Sql(e.Argument) + " LIKE " + Sql(e.Pattern);
            if (!(e.Escape is DbNullExpression))
                sql += " ESCAPE " + (e.Escape is DbConstantExpression c ? "'" + c.Value.ToString().Replace("'", "''") + "'" : Sql(e.Escape));
            return new ScalarShape(sql + ")");
        }

        public override Shape Visit(DbInExpression e)
        {
            if (e.List.Count == 0) return new ScalarShape("(1 = 0)");
            var item = Sql(e.Item);
            // Firebird takes at most 1500 items in one IN list.
            var chunks = new List<string>();
            for (var i = 0; i < e.List.Count; i += 1000)
                chunks.Add(item + " IN (" + string.Join(", ", e.List.Skip(i).Take(1000).Select(x => Operand(x, e.Item))) + ")");
            return new ScalarShape("(" + string.Join(" OR ", chunks) + ")");
        }

        public override Shape Visit(DbCaseExpression e)
        {
            var sb = new System.Text.StringBuilder("CASE");
            for (var i = 0; i < e.When.Count; i++)
                sb.Append(" WHEN ").Append(Sql(e.When[i])).Append(" THEN ").Append(Sql(e.Then[i]));
            if (e.Else != null)
                sb.Append(" ELSE ").Append(Sql(e.Else));
            return new ScalarShape(sb.Append(" END").ToString());
        }

        public override Shape Visit(DbCastExpression e)
        {
            var arg = e.Argument is DbParameterReferenceExpression p ? "@" + p.ParameterName : Sql(e.Argument);
            return new ScalarShape("CAST(" + arg + " AS " + CastType(e.ResultType) + ")");
        }

        public override Shape Visit(DbFunctionExpression e)
        {
            var f = e.Function;
            if (f.NamespaceName == "Edm") return new ScalarShape(Canonical(f.Name, e.Arguments.Select(Sql).ToList(), e));
            var name = f.StoreFunctionNameAttribute ?? f.Name;
            var fn = f.BuiltInAttribute ? name.ToUpperInvariant() : Quote(name);
            if (f.NiladicFunctionAttribute) return new ScalarShape(fn);
            return new ScalarShape(fn + "(" + string.Join(", ", e.Arguments.Select(Sql)) + ")");
        }

        public override Shape Visit(DbIsOfExpression e) => throw NotSupported(e);

        public override Shape Visit(DbOfTypeExpression e) => throw NotSupported(e);

        public override Shape Visit(DbTreatExpression e) => throw NotSupported(e);

        public override Shape Visit(DbRefExpression e) => throw NotSupported(e);

        public override Shape Visit(DbDerefExpression e) => throw NotSupported(e);

        public override Shape Visit(DbEntityRefExpression e) => throw NotSupported(e);

        public override Shape Visit(DbRefKeyExpression e) => throw NotSupported(e);

        public override Shape Visit(DbRelationshipNavigationExpression e) => throw NotSupported(e);

        public override Shape Visit(DbLambdaExpression e) => throw NotSupported(e);

        private static Exception NotSupported(DbExpression e) =>
            new NotSupportedException("Expressão não suportada pelo provedor Firebird: " + e.ExpressionKind);
    }
}
