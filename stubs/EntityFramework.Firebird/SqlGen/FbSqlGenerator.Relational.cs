// Stands in for the SQL generator of the EntityFramework.Firebird package (no registry serves it):
// the relational nodes of EF6 query trees (scan, filter, project, joins, grouping, sorting, paging, set operations).
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;

namespace EntityFramework.Firebird.SqlGen
{
    internal sealed partial class FbSqlGenerator
    {
        public override Shape Visit(DbScanExpression e)
        {
            var alias = NewAlias(TakeHint() ?? "Extent");
            var set = e.Target;
            var source = set.DefiningQuery != null ? "(" + set.DefiningQuery + ")" : Quote(set.Table ?? set.Name);
            var row = new RowShape();
            foreach (var p in set.ElementType.Members.OfType<EdmProperty>())
                row.Add(p.Name, new ScalarShape(Quote(alias) + "." + Quote(p.Name)));
            return new RelShape(new SqlSelect { From = source + " AS " + Quote(alias), Row = row });
        }

        public override Shape Visit(DbFilterExpression e)
        {
            var hint = TakeHint();
            var s = Input(e.Input);
            if (s.IsLimited) s = Wrap(s, hint);
            Push(e.Input.VariableName, s.Row);
            s.Where.Add(Sql(e.Predicate));
            Pop();
            return new RelShape(s);
        }

        public override Shape Visit(DbProjectExpression e)
        {
            var hint = TakeHint();
            var s = Input(e.Input);
            if (s.Distinct || s.GroupBy != null) s = Wrap(s, hint);
            Push(e.Input.VariableName, s.Row);
            var row = e.Projection.Accept(this);
            Pop();
            if (row is RelShape) throw new NotSupportedException("Projeção de coleção aninhada não é suportada.");
            s.Row = row;
            s.Projected = true;
            return new RelShape(s);
        }

        public override Shape Visit(DbSortExpression e)
        {
            var hint = TakeHint();
            var s = Input(e.Input);
            if (s.IsLimited) s = Wrap(s, hint);
            Push(e.Input.VariableName, s.Row);
            s.OrderBy = SortKeys(e.SortOrder);
            Pop();
            return new RelShape(s);
        }

        public override Shape Visit(DbSkipExpression e)
        {
            var hint = TakeHint();
            var s = Input(e.Input);
            if (s.IsLimited) s = Wrap(s, hint);
            Push(e.Input.VariableName, s.Row);
            s.OrderBy = SortKeys(e.SortOrder);
            Pop();
            s.Skip = Count(e.Count);
            return new RelShape(s);
        }

        private List<string> SortKeys(IList<DbSortClause> keys)
        {
            var list = new List<string>();
            foreach (var k in keys)
            {
                var key = Scalar(k.Expression);
                if (key.IsConstant) continue;
                list.Add(key.Sql + (string.IsNullOrEmpty(k.Collation) ? "" : " COLLATE " + k.Collation) + (k.Ascending ? "" : " DESC"));
            }
            return list;
        }

        public override Shape Visit(DbLimitExpression e)
        {
            var hint = TakeHint();
            var s = Rel(e.Argument, hint);
            if (s.First != null || s.GroupBy != null) s = Wrap(s, hint);
            s.First = Count(e.Limit);
            return new RelShape(s);
        }

        public override Shape Visit(DbDistinctExpression e)
        {
            var hint = TakeHint();
            var s = Rel(e.Argument, hint);
            if (s.First != null || s.Skip != null || s.GroupBy != null) s = Wrap(s, hint);
            s.OrderBy = null;
            s.Distinct = true;
            return new RelShape(s);
        }

        public override Shape Visit(DbGroupByExpression e)
        {
            var hint = TakeHint();
            var s = Rel(e.Input.Expression, e.Input.VariableName);
            if (s.IsLimited || s.Projected) s = Wrap(s, e.Input.VariableName);
            s.OrderBy = null;
            var rowType = (RowType)((CollectionType)e.ResultType.EdmType).TypeUsage.EdmType;
            var row = new RowShape();
            var groupBy = new List<string>();
            Push(e.Input.VariableName, s.Row);
            for (var i = 0; i < e.Keys.Count; i++)
            {
                var key = Scalar(e.Keys[i]);
                if (!key.IsConstant) groupBy.Add(key.Sql);
                row.Add(rowType.Properties[i].Name, key);
            }
            Pop();
            Push(e.Input.GroupVariableName, s.Row);
            for (var i = 0; i < e.Aggregates.Count; i++)
                row.Add(rowType.Properties[e.Keys.Count + i].Name, new ScalarShape(Aggregate(e.Aggregates[i])));
            Pop();
            s.GroupBy = groupBy;
            s.Row = row;
            s.Projected = true;
            // Wrapped at once: Firebird wants the select list of a grouped query to repeat the GROUP BY items exactly.
            return new RelShape(Wrap(s, hint ?? "GroupBy"));
        }

        private string Aggregate(DbAggregate a)
        {
            var fa = a as DbFunctionAggregate ?? throw new NotSupportedException("Agregação de grupo não suportada.");
            var arg = fa.Arguments[0];
            var resultKind = Kind(a.ResultType);
            string name;
            switch (fa.Function.Name)
            {
                case "Count":
                case "BigCount": name = "COUNT"; break;
                case "Sum": name = "SUM"; break;
                case "Avg": name = "AVG"; break;
                case "Min": name = "MIN"; break;
                case "Max": name = "MAX"; break;
                default: throw new NotSupportedException("Agregação não suportada no Firebird: " + fa.Function.Name);
            }
            string argSql;
            if (name == "COUNT" && !fa.Distinct && IsConst(arg))
                argSql = "*";
            else
            {
                argSql = Sql(arg);
                var argKind = Kind(arg.ResultType);
                if (name == "AVG" && (argKind == PrimitiveTypeKind.Int16 || argKind == PrimitiveTypeKind.Int32 || argKind == PrimitiveTypeKind.Int64 || argKind == PrimitiveTypeKind.Byte)
                    && resultKind != argKind)
                    argSql = "CAST(" + argSql + " AS " + CastType(a.ResultType) + ")";
            }
            var sql = name + "(" + (fa.Distinct ? "DISTINCT " : "") + argSql + ")";
            // Firebird counts and sums integers as BIGINT; EF reads the type the aggregate has in the tree.
            if (resultKind == PrimitiveTypeKind.Int16 || resultKind == PrimitiveTypeKind.Int32 || resultKind == PrimitiveTypeKind.Int64
                || resultKind == PrimitiveTypeKind.Double || resultKind == PrimitiveTypeKind.Single)
                sql = "CAST(" + sql + " AS " + CastType(a.ResultType) + ")";
            return sql;
        }

        private SqlSelect JoinInput(DbExpressionBinding b)
        {
            var s = Input(b);
            return s.IsPure ? s : Wrap(s, b.VariableName);
        }

        public override Shape Visit(DbJoinExpression e)
        {
            TakeHint();
            var l = JoinInput(e.Left);
            var r = JoinInput(e.Right);
            string kind;
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.InnerJoin: kind = " INNER JOIN "; break;
                case DbExpressionKind.LeftOuterJoin: kind = " LEFT OUTER JOIN "; break;
                case DbExpressionKind.FullOuterJoin: kind = " FULL OUTER JOIN "; break;
                default: throw new NotSupportedException(e.ExpressionKind.ToString());
            }
            Push(e.Left.VariableName, l.Row);
            Push(e.Right.VariableName, r.Row);
            var on = Sql(e.JoinCondition);
            Pop();
            Pop();
            return new RelShape(new SqlSelect
            {
                From = l.From + kind + (r.IsJoin ? "(" + r.From + ")" : r.From) + " ON " + on,
                IsJoin = true,
                Row = new RowShape().Add(e.Left.VariableName, l.Row).Add(e.Right.VariableName, r.Row)
            });
        }

        public override Shape Visit(DbCrossJoinExpression e)
        {
            TakeHint();
            var row = new RowShape();
            var from = new List<string>();
            foreach (var b in e.Inputs)
            {
                var s = JoinInput(b);
                from.Add(s.IsJoin && from.Count > 0 ? "(" + s.From + ")" : s.From);
                row.Add(b.VariableName, s.Row);
            }
            return new RelShape(new SqlSelect { From = string.Join(" CROSS JOIN ", from), IsJoin = true, Row = row });
        }

        /// <summary>
        /// Firebird 3 has no LATERAL/APPLY. An APPLY whose right side yields at most one row (FirstOrDefault,
        /// an aggregate) becomes one correlated scalar subquery per column (CROSS APPLY also needs EXISTS);
        /// any other APPLY is refused.
        /// </summary>
        public override Shape Visit(DbApplyExpression e)
        {
            var hint = TakeHint();
            if (!AtMostOneRow(e.Apply.Expression))
                throw new NotSupportedException("O Firebird 3 não tem APPLY/LATERAL: esta consulta LINQ não é suportada (coleção correlacionada com mais de uma linha).");
            var s = Input(e.Input);
            if (s.IsLimited) s = Wrap(s, hint);
            Push(e.Input.VariableName, s.Row);
            var a = Rel(e.Apply.Expression, e.Apply.VariableName);
            if (a.First == null) a.First = "1";
            var applied = ScalarSubqueries(a, a.Row);
            if (e.ExpressionKind == DbExpressionKind.CrossApply)
                s.Where.Add("EXISTS (" + a.Render(out _) + ")");
            Pop();
            s.Row = new RowShape().Add(e.Input.VariableName, s.Row).Add(e.Apply.VariableName, applied);
            s.Projected = true;
            return new RelShape(s);
        }

        private static Shape ScalarSubqueries(SqlSelect s, Shape shape)
        {
            if (shape is ScalarShape leaf)
                return new ScalarShape("(" + s.Render(new[] { new KeyValuePair<string, string>("C1", leaf.Sql) }) + ")");
            var row = new RowShape();
            foreach (var m in ((RowShape)shape).Members) row.Add(m.Key, ScalarSubqueries(s, m.Value));
            return row;
        }

        private static bool AtMostOneRow(DbExpression e)
        {
            switch (e)
            {
                case DbLimitExpression l: return (l.Limit is DbConstantExpression c && Convert.ToInt64(c.Value) <= 1) || AtMostOneRow(l.Argument);
                case DbProjectExpression p: return AtMostOneRow(p.Input.Expression);
                case DbFilterExpression f: return AtMostOneRow(f.Input.Expression);
                case DbSortExpression s: return AtMostOneRow(s.Input.Expression);
                case DbDistinctExpression d: return AtMostOneRow(d.Argument);
                case DbGroupByExpression g: return g.Keys.Count == 0;
                case DbNewInstanceExpression n: return n.Arguments.Count <= 1;
                default: return false;
            }
        }

        public override Shape Visit(DbElementExpression e)
        {
            var s = Rel(e.Argument, null);
            return ScalarSubqueries(s, s.Row);
        }

        public override Shape Visit(DbIsEmptyExpression e)
        {
            return new ScalarShape("(NOT EXISTS (" + Rel(e.Argument, null).Render(out _) + "))");
        }

        public override Shape Visit(DbQuantifierExpression e)
        {
            var s = Input(e.Input);
            if (s.IsLimited) s = Wrap(s, null);
            Push(e.Input.VariableName, s.Row);
            var predicate = Sql(e.Predicate);
            Pop();
            var all = e.ExpressionKind == DbExpressionKind.All;
            s.Where.Add(all ? "(NOT " + predicate + ")" : predicate);
            return new ScalarShape("(" + (all ? "NOT " : "") + "EXISTS (" + s.Render(out _) + "))");
        }

        public override Shape Visit(DbUnionAllExpression e) => SetOperation(e, "UnionAll");

        public override Shape Visit(DbIntersectExpression e) => SetOperation(e, "Intersect");

        public override Shape Visit(DbExceptExpression e) => SetOperation(e, "Except");

        /// <summary>UNION ALL as such; INTERSECT and EXCEPT (not in Firebird 3) as DISTINCT with [NOT] EXISTS.</summary>
        private Shape SetOperation(DbBinaryExpression e, string kind)
        {
            var hint = TakeHint();
            var l = Rel(e.Left, null);
            var r = Rel(e.Right, null);
            if (l.OrderBy != null || l.First != null || l.Skip != null) l = Wrap(l, null);
            if (r.OrderBy != null || r.First != null || r.Skip != null) r = Wrap(r, null);
            var left = l.Render(out var names);
            var right = r.Render(out _, names);
            var alias = NewAlias(hint ?? kind);
            var i = 0;
            var row = SqlSelect.Rebuild(l.Row, alias, names, ref i);
            if (kind == "UnionAll")
                return new RelShape(new SqlSelect { From = "(" + left + " UNION ALL " + right + ") AS " + Quote(alias), Row = row });
            var other = NewAlias(kind);
            var s = new SqlSelect { From = "(" + left + ") AS " + Quote(alias), Row = row, Distinct = true };
            s.Where.Add((kind == "Except" ? "NOT " : "") + "EXISTS (SELECT 1 FROM (" + right + ") AS " + Quote(other) + " WHERE "
                + string.Join(" AND ", names.Select(n => Quote(alias) + "." + Quote(n) + " IS NOT DISTINCT FROM " + Quote(other) + "." + Quote(n))) + ")");
            return new RelShape(s);
        }

        /// <summary>A collection literal: one row from RDB$DATABASE per element (EF's single-row table for Any/Count).</summary>
        private Shape CollectionLiteral(DbNewInstanceExpression e)
        {
            var hint = TakeHint() ?? "SingleRowTable";
            if (e.Arguments.Count == 1)
                return new RelShape(new SqlSelect { From = "RDB$DATABASE AS " + Quote(NewAlias(hint)), Row = e.Arguments[0].Accept(this), Projected = true });
            var elementType = ((CollectionType)e.ResultType.EdmType).TypeUsage;
            if (e.Arguments.Count == 0)
            {
                var empty = new SqlSelect { From = "RDB$DATABASE AS " + Quote(NewAlias(hint)), Row = NullShape(elementType), Projected = true };
                empty.Where.Add("(1 = 0)");
                return new RelShape(empty);
            }
            List<string> names = null;
            Shape first = null;
            var parts = new List<string>();
            foreach (var arg in e.Arguments)
            {
                var one = new SqlSelect { From = "RDB$DATABASE", Row = arg.Accept(this) };
                parts.Add(names == null ? one.Render(out names) : one.Render(out _, names));
                first = first ?? one.Row;
            }
            var alias = NewAlias(hint);
            var i = 0;
            return new RelShape(new SqlSelect { From = "(" + string.Join(" UNION ALL ", parts) + ") AS " + Quote(alias), Row = SqlSelect.Rebuild(first, alias, names, ref i) });
        }
    }
}
