// Stands in for the SQL builder pieces of the EntityFramework.Firebird package (no registry serves it):
// a SELECT under construction and the shapes that say which SQL gives each member of its rows.
using System;
using System.Collections.Generic;
using System.Linq;

namespace EntityFramework.Firebird.SqlGen
{
    /// <summary>What an expression turns into: one SQL value, a row of members, or a relation (a SELECT).</summary>
    internal abstract class Shape
    {
    }

    internal sealed class ScalarShape : Shape
    {
        public ScalarShape(string sql, bool isConstant = false)
        {
            Sql = sql;
            IsConstant = isConstant;
        }

        public string Sql { get; }

        /// <summary>Literal, parameter or null: never a GROUP BY / ORDER BY item (Firebird reads a bare number there as a column position).</summary>
        public bool IsConstant { get; }
    }

    internal sealed class RowShape : Shape
    {
        public List<KeyValuePair<string, Shape>> Members { get; } = new List<KeyValuePair<string, Shape>>();

        public RowShape Add(string name, Shape value)
        {
            Members.Add(new KeyValuePair<string, Shape>(name, value));
            return this;
        }

        public Shape this[string name]
        {
            get
            {
                foreach (var m in Members)
                    if (m.Key == name) return m.Value;
                throw new InvalidOperationException("Membro não encontrado na linha: " + name);
            }
        }
    }

    internal sealed class RelShape : Shape
    {
        public RelShape(SqlSelect select)
        {
            Select = select;
        }

        public SqlSelect Select { get; }
    }

    /// <summary>
    /// A SELECT being built. Row tells, in terms of the FROM aliases, the SQL of each member of the rows it
    /// yields; operators that can be folded into the same SELECT change it in place, the others wrap it
    /// as a derived table first.
    /// </summary>
    internal sealed class SqlSelect
    {
        public string From;
        public readonly List<string> Where = new List<string>();
        public List<string> GroupBy;
        public List<string> OrderBy;
        public string First;
        public string Skip;
        public bool Distinct;
        public bool Projected;
        public bool IsJoin;
        public Shape Row;

        /// <summary>Nothing but FROM: its FROM can be reused inside a join.</summary>
        public bool IsPure => Where.Count == 0 && GroupBy == null && OrderBy == null && First == null && Skip == null && !Distinct && !Projected;

        public bool IsLimited => First != null || Skip != null || Distinct || GroupBy != null;

        public static IEnumerable<KeyValuePair<string, ScalarShape>> Leaves(Shape shape, string name = "C1")
        {
            switch (shape)
            {
                case ScalarShape s:
                    yield return new KeyValuePair<string, ScalarShape>(name, s);
                    break;
                case RowShape r:
                    foreach (var m in r.Members)
                        foreach (var l in Leaves(m.Value, m.Key))
                            yield return l;
                    break;
                default:
                    throw new NotSupportedException("Coleção aninhada numa linha não é suportada.");
            }
        }

        public static List<string> UniqueNames(IEnumerable<string> names)
        {
            var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var result = new List<string>();
            foreach (var n in names)
            {
                var baseName = n.Length > 28 ? n.Substring(0, 28) : n;
                var name = baseName;
                for (var i = 1; !used.Add(name); i++) name = baseName + i;
                result.Add(name);
            }
            return result;
        }

        public static Shape Rebuild(Shape shape, string alias, IList<string> names, ref int index)
        {
            if (shape is ScalarShape)
                return new ScalarShape(FbSqlGenerator.Quote(alias) + "." + FbSqlGenerator.Quote(names[index++]));
            var row = new RowShape();
            foreach (var m in ((RowShape)shape).Members)
                row.Add(m.Key, Rebuild(m.Value, alias, names, ref index));
            return row;
        }

        public string Render(IList<KeyValuePair<string, string>> columns)
        {
            var sb = new System.Text.StringBuilder("SELECT ");
            if (First != null) sb.Append("FIRST (").Append(First).Append(") ");
            if (Skip != null) sb.Append("SKIP (").Append(Skip).Append(") ");
            if (Distinct) sb.Append("DISTINCT ");
            sb.Append(string.Join(", ", columns.Select(c => c.Value + " AS " + FbSqlGenerator.Quote(c.Key))));
            sb.Append(" FROM ").Append(From);
            if (Where.Count > 0) sb.Append(" WHERE ").Append(string.Join(" AND ", Where));
            if (GroupBy != null && GroupBy.Count > 0) sb.Append(" GROUP BY ").Append(string.Join(", ", GroupBy));
            if (OrderBy != null && OrderBy.Count > 0) sb.Append(" ORDER BY ").Append(string.Join(", ", OrderBy));
            return sb.ToString();
        }

        /// <summary>The whole row as the select list; the column names come back in leaf order.</summary>
        public string Render(out List<string> names, IList<string> forcedNames = null)
        {
            var leaves = Leaves(Row).ToList();
            if (leaves.Count == 0) leaves.Add(new KeyValuePair<string, ScalarShape>("C1", new ScalarShape("1", true)));
            names = forcedNames?.ToList() ?? UniqueNames(leaves.Select(l => l.Key));
            var cols = new List<KeyValuePair<string, string>>();
            for (var i = 0; i < leaves.Count; i++) cols.Add(new KeyValuePair<string, string>(names[i], leaves[i].Value.Sql));
            return Render(cols);
        }
    }
}
