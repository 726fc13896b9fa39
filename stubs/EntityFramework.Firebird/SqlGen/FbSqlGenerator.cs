// Stands in for the SQL generator of the EntityFramework.Firebird package (no registry serves it):
// walks EF6 command trees (query, insert, update, delete, function) with the public
// DbExpressionVisitor contract and writes Firebird 3 SQL with parameters into an FbCommand.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Globalization;
using System.Linq;
using System.Text;
using FirebirdSql.Data.FirebirdClient;

namespace EntityFramework.Firebird.SqlGen
{
    internal sealed partial class FbSqlGenerator : DbExpressionVisitor<Shape>
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        private readonly List<KeyValuePair<string, Shape>> scope = new List<KeyValuePair<string, Shape>>();
        private readonly HashSet<string> aliases = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly FbCommand command = new FbCommand();
        private string aliasHint;
        private bool dml;
        private int dmlParameters;
        private readonly List<KeyValuePair<string, string>> dmlTypes = new List<KeyValuePair<string, string>>();

        public static FbCommand CreateCommand(DbCommandTree tree)
        {
            var g = new FbSqlGenerator();
            string sql;
            switch (tree)
            {
                case DbQueryCommandTree q: sql = g.Query(q.Query); break;
                case DbInsertCommandTree i: sql = g.Insert(i); break;
                case DbUpdateCommandTree u: sql = g.Update(u); break;
                case DbDeleteCommandTree d: sql = g.Delete(d); break;
                case DbFunctionCommandTree f: sql = g.Function(f); break;
                default: throw new NotSupportedException("Árvore de comando não suportada: " + tree.GetType().Name);
            }
            foreach (var p in tree.Parameters)
                g.command.Parameters.Add(NewParameter(p.Key, p.Value, null));
            g.command.CommandText = sql;
            g.command.CommandType = CommandType.Text;
            return g.command;
        }

        #region commands

        private string Query(DbExpression query)
        {
            if (query.ResultType.EdmType is CollectionType)
                return Rel(query, null).Render(out _);
            return "SELECT " + Sql(query) + " AS \"C1\" FROM RDB$DATABASE";
        }

        private string Insert(DbInsertCommandTree t)
        {
            dml = true;
            Push(t.Target.VariableName, TargetRow(t.Target));
            var sb = new StringBuilder("INSERT INTO ").Append(TargetTable(t.Target));
            var sets = t.SetClauses.Cast<DbSetClause>().ToList();
            if (sets.Count == 0)
                sb.Append(" DEFAULT VALUES");
            else
                sb.Append(" (").Append(string.Join(", ", sets.Select(s => Quote(((DbPropertyExpression)s.Property).Property.Name))))
                  .Append(") VALUES (").Append(string.Join(", ", sets.Select(s => Sql(s.Value)))).Append(")");
            Returning(sb, t.Returning);
            return sb.ToString();
        }

        private string Update(DbUpdateCommandTree t)
        {
            dml = true;
            Push(t.Target.VariableName, TargetRow(t.Target));
            var sb = new StringBuilder("UPDATE ").Append(TargetTable(t.Target)).Append(" SET ");
            var sets = t.SetClauses.Cast<DbSetClause>().ToList();
            if (sets.Count == 0)
            {
                // Nothing to write but server values to read back: touch the first key column.
                var key = Quote(((EntitySetBase)((DbScanExpression)t.Target.Expression).Target).ElementType.KeyMembers[0].Name);
                sb.Append(key).Append(" = ").Append(key);
            }
            else
                sb.Append(string.Join(", ", sets.Select(s => Quote(((DbPropertyExpression)s.Property).Property.Name) + " = " + Sql(s.Value))));
            if (t.Predicate != null) sb.Append(" WHERE ").Append(Sql(t.Predicate));
            if (t.Returning == null) return sb.ToString();
            // UPDATE ... RETURNING gives a row of NULLs when no row matched, which EF would take as one row
            // updated; inside EXECUTE BLOCK the row comes only when ROW_COUNT says the update happened.
            var returning = t.Returning.Accept(this);
            var outputs = SqlSelect.Leaves(returning).ToList();
            var types = ((DbNewInstanceExpression)t.Returning).Arguments.Select(a => CastType(a.ResultType)).ToList();
            var block = new StringBuilder("EXECUTE BLOCK");
            if (dmlTypes.Count > 0)
                block.Append(" (").Append(string.Join(", ", dmlTypes.Select(d => d.Key + " " + d.Value + " = @" + d.Key))).Append(")");
            block.Append(" RETURNS (").Append(string.Join(", ", outputs.Select((o, i) => o.Value.Sql + " " + types[i]))).Append(") AS BEGIN ")
                 .Append(System.Text.RegularExpressions.Regex.Replace(sb.ToString(), @"@(p\d+)\b", ":$1"))
                 .Append(" RETURNING ").Append(string.Join(", ", outputs.Select(o => o.Value.Sql)))
                 .Append(" INTO ").Append(string.Join(", ", outputs.Select(o => ":" + o.Value.Sql)))
                 .Append("; IF (ROW_COUNT > 0) THEN SUSPEND; END");
            return block.ToString();
        }

        private string Delete(DbDeleteCommandTree t)
        {
            dml = true;
            Push(t.Target.VariableName, TargetRow(t.Target));
            var sb = new StringBuilder("DELETE FROM ").Append(TargetTable(t.Target));
            if (t.Predicate != null) sb.Append(" WHERE ").Append(Sql(t.Predicate));
            return sb.ToString();
        }

        private string Function(DbFunctionCommandTree t)
        {
            var f = t.EdmFunction;
            var name = Quote(f.StoreFunctionNameAttribute ?? f.Name);
            var args = string.Join(", ", t.Parameters.Select(p => "@" + p.Key));
            return t.ResultType != null
                ? "SELECT * FROM " + name + (args.Length > 0 ? "(" + args + ")" : "")
                : "EXECUTE PROCEDURE " + name + (args.Length > 0 ? " " + args : "");
        }

        /// <summary>Firebird hands the RETURNING values back as a one-row result named after the columns, as EF reads them.</summary>
        private void Returning(StringBuilder sb, DbExpression returning)
        {
            if (returning == null) return;
            var row = returning.Accept(this);
            sb.Append(" RETURNING ").Append(string.Join(", ", SqlSelect.Leaves(row).Select(l => l.Value.Sql)));
        }

        private static string TargetTable(DbExpressionBinding target)
        {
            var set = ((DbScanExpression)target.Expression).Target;
            return Quote(set.Table ?? set.Name);
        }

        private static RowShape TargetRow(DbExpressionBinding target)
        {
            var row = new RowShape();
            foreach (var p in ((DbScanExpression)target.Expression).Target.ElementType.Members.OfType<EdmProperty>())
                row.Add(p.Name, new ScalarShape(Quote(p.Name)));
            return row;
        }

        #endregion

        #region helpers

        internal static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

        private string TakeHint()
        {
            var h = aliasHint;
            aliasHint = null;
            return h;
        }

        private string NewAlias(string hint)
        {
            var baseName = hint.Length > 26 ? hint.Substring(0, 26) : hint;
            var alias = baseName;
            for (var i = 1; !aliases.Add(alias); i++) alias = baseName + "_" + i;
            return alias;
        }

        private void Push(string name, Shape shape) => scope.Add(new KeyValuePair<string, Shape>(name, shape));

        private void Pop() => scope.RemoveAt(scope.Count - 1);

        /// <summary>Visits a relational expression; hint names its FROM alias (the binding's variable).</summary>
        private SqlSelect Rel(DbExpression e, string hint)
        {
            aliasHint = hint;
            var r = e.Accept(this) as RelShape;
            aliasHint = null;
            return r?.Select ?? throw new NotSupportedException("Esperada uma coleção: " + e.ExpressionKind);
        }

        private SqlSelect Input(DbExpressionBinding b) => Rel(b.Expression, b.VariableName);

        private ScalarShape Scalar(DbExpression e)
        {
            var s = e.Accept(this);
            if (s is ScalarShape sc) return sc;
            if (s is RowShape r)
            {
                var leaves = SqlSelect.Leaves(r).ToList();
                if (leaves.Count == 1) return leaves[0].Value;
            }
            throw new NotSupportedException("Esperado um valor simples: " + e.ExpressionKind);
        }

        private string Sql(DbExpression e) => Scalar(e).Sql;

        /// <summary>Closes a SELECT into a derived table; the new SELECT reads its columns.</summary>
        private SqlSelect Wrap(SqlSelect s, string hint)
        {
            if (s.First == null && s.Skip == null) s.OrderBy = null;
            var sql = s.Render(out var names);
            var alias = NewAlias(hint ?? "Project");
            var i = 0;
            return new SqlSelect { From = "(" + sql + ") AS " + Quote(alias), Row = SqlSelect.Rebuild(s.Row, alias, names, ref i) };
        }

        private static bool IsConst(DbExpression e) =>
            e is DbParameterReferenceExpression || e is DbConstantExpression || e is DbNullExpression
            || (e is DbCastExpression c && IsConst(c.Argument));

        private static PrimitiveTypeKind? Kind(TypeUsage t) => (t.EdmType as PrimitiveType)?.PrimitiveTypeKind;

        /// <summary>
        /// A parameter compared with a typed non-string operand is left bare so Firebird types it from that
        /// operand; anywhere else Firebird cannot type it (or would pad or cut a string to the column's
        /// length), so it is cast.
        /// </summary>
        private string Operand(DbExpression x, DbExpression other)
        {
            if (x is DbParameterReferenceExpression p && !IsConst(other)
                && Kind(p.ResultType) != PrimitiveTypeKind.String && Kind(p.ResultType) != PrimitiveTypeKind.Binary)
                return "@" + p.ParameterName;
            return Sql(x);
        }

        private string Count(DbExpression e) =>
            e is DbParameterReferenceExpression p ? "@" + p.ParameterName : Sql(e);

        private static IList<EdmProperty> Properties(EdmType t)
        {
            switch (t)
            {
                case RowType r: return r.Properties;
                case StructuralType s: return s.Members.OfType<EdmProperty>().ToList();
                default: throw new NotSupportedException("Tipo sem propriedades: " + t.Name);
            }
        }

        private Shape NullShape(TypeUsage t)
        {
            if (t.EdmType is PrimitiveType) return new ScalarShape("CAST(NULL AS " + CastType(t) + ")", true);
            var row = new RowShape();
            foreach (var p in Properties(t.EdmType)) row.Add(p.Name, NullShape(p.TypeUsage));
            return row;
        }

        #endregion

        #region types, literals, parameters

        /// <summary>Firebird type for CAST: store facets when known; strings without a length as VARCHAR(8191).</summary>
        internal static string CastType(TypeUsage t, bool forParameter = false)
        {
            var prim = t.EdmType as PrimitiveType ?? throw new NotSupportedException("CAST para tipo não primitivo: " + t.EdmType.Name);
            var storeName = prim.NamespaceName == "Edm" ? null : prim.Name.ToLowerInvariant();
            switch (prim.PrimitiveTypeKind)
            {
                // The POS schema keeps bool as SMALLINT 0/1 (database/schema.sql), so bool values are typed and written as such.
                case PrimitiveTypeKind.Boolean: return "SMALLINT";
                case PrimitiveTypeKind.Byte:
                case PrimitiveTypeKind.SByte:
                case PrimitiveTypeKind.Int16: return "SMALLINT";
                case PrimitiveTypeKind.Int32: return "INTEGER";
                case PrimitiveTypeKind.Int64: return "BIGINT";
                case PrimitiveTypeKind.Single: return "FLOAT";
                case PrimitiveTypeKind.Double: return "DOUBLE PRECISION";
                case PrimitiveTypeKind.Decimal:
                    var precision = Math.Min(FbProviderManifest.Facet<byte?>(t, "Precision") ?? 18, (byte)18);
                    var scale = FbProviderManifest.Facet<byte?>(t, "Scale") ?? 4;
                    if (forParameter) { precision = 18; scale = Math.Max(scale, (byte)4); }
                    return "NUMERIC(" + precision + ", " + Math.Min(scale, precision) + ")";
                case PrimitiveTypeKind.String:
                    if (storeName == "blob sub_type text") return "BLOB SUB_TYPE TEXT";
                    var max = forParameter ? null : FbProviderManifest.Facet<int?>(t, "MaxLength");
                    if (!forParameter && (FbProviderManifest.Facet<bool?>(t, "FixedLength") ?? false) && max.HasValue)
                        return "CHAR(" + max.Value + ")";
                    return "VARCHAR(" + (max.HasValue && max.Value <= 32765 ? max.Value : 8191) + ")";
                case PrimitiveTypeKind.Binary:
                    return forParameter ? "VARCHAR(8191) CHARACTER SET OCTETS" : "BLOB SUB_TYPE BINARY";
                case PrimitiveTypeKind.DateTime: return storeName == "date" ? "DATE" : "TIMESTAMP";
                case PrimitiveTypeKind.Time: return "TIME";
                case PrimitiveTypeKind.Guid: return "CHAR(16) CHARACTER SET OCTETS";
                default: throw new NotSupportedException("O Firebird 3 não tem tipo para " + prim.PrimitiveTypeKind);
            }
        }

        /// <summary>Column type for CREATE TABLE, from the store type and its facets.</summary>
        internal static string StoreTypeSql(TypeUsage t)
        {
            var name = t.EdmType.Name.ToLowerInvariant();
            switch (name)
            {
                case "int": return "INTEGER";
                case "char":
                case "varchar":
                    return name.ToUpperInvariant() + "(" + (FbProviderManifest.Facet<int?>(t, "MaxLength") ?? (name == "char" ? 1 : 8191)) + ")";
                case "numeric":
                case "decimal":
                    return "NUMERIC(" + (FbProviderManifest.Facet<byte?>(t, "Precision") ?? 18) + ", " + (FbProviderManifest.Facet<byte?>(t, "Scale") ?? 0) + ")";
                default: return name.ToUpperInvariant();
            }
        }

        private static string Literal(object value, TypeUsage t)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                    return "CAST(NULL AS " + CastType(t) + ")";
                case bool b: return b ? "1" : "0";
                // Firebird types a literal as CHAR(n): typed as VARCHAR it is not padded when CASE or || mixes lengths.
                case string s: return "CAST('" + s.Replace("'", "''") + "' AS VARCHAR(" + Math.Max(s.Length, 1) + "))";
                case DateTime d:
                    return ((t.EdmType as PrimitiveType)?.Name.ToLowerInvariant() == "date")
                        ? "DATE '" + d.ToString("yyyy-MM-dd", Inv) + "'"
                        : "TIMESTAMP '" + d.ToString("yyyy-MM-dd HH:mm:ss.ffff", Inv) + "'";
                case TimeSpan ts: return "TIME '" + ts.ToString(@"hh\:mm\:ss\.ffff", Inv) + "'";
                case decimal m:
                    var ms = m.ToString(Inv);
                    if (ms.IndexOf('.') < 0) ms += ".0";
                    return m < 0 ? "(" + ms + ")" : ms;
                case double dbl: return "CAST(" + dbl.ToString("R", Inv) + " AS DOUBLE PRECISION)";
                case float f: return "CAST(" + f.ToString("R", Inv) + " AS FLOAT)";
                case byte _:
                case sbyte _:
                case short _:
                case int _:
                case long _:
                    var n = Convert.ToString(value, Inv);
                    return n.StartsWith("-") ? "(" + n + ")" : n;
                case Guid g: return "CHAR_TO_UUID('" + g.ToString("D") + "')";
                case byte[] bytes: return "X'" + BitConverter.ToString(bytes).Replace("-", "") + "'";
                default: throw new NotSupportedException("Constante não suportada: " + value.GetType().Name);
            }
        }

        private string DmlParameter(object value, TypeUsage t)
        {
            var name = "p" + dmlParameters++;
            command.Parameters.Add(NewParameter(name, t, value));
            dmlTypes.Add(new KeyValuePair<string, string>(name, CastType(t)));
            return "@" + name;
        }

        private static FbParameter NewParameter(string name, TypeUsage t, object value)
        {
            var p = new FbParameter { ParameterName = name, Value = value ?? DBNull.Value };
            switch (Kind(t))
            {
                case PrimitiveTypeKind.Boolean: p.DbType = DbType.Boolean; break;
                case PrimitiveTypeKind.Byte:
                case PrimitiveTypeKind.SByte:
                case PrimitiveTypeKind.Int16: p.DbType = DbType.Int16; break;
                case PrimitiveTypeKind.Int32: p.DbType = DbType.Int32; break;
                case PrimitiveTypeKind.Int64: p.DbType = DbType.Int64; break;
                case PrimitiveTypeKind.Single: p.DbType = DbType.Single; break;
                case PrimitiveTypeKind.Double: p.DbType = DbType.Double; break;
                case PrimitiveTypeKind.Decimal: p.DbType = DbType.Decimal; break;
                case PrimitiveTypeKind.String: p.DbType = DbType.String; break;
                case PrimitiveTypeKind.Binary: p.DbType = DbType.Binary; break;
                case PrimitiveTypeKind.DateTime: p.DbType = DbType.DateTime; break;
                case PrimitiveTypeKind.Time: p.DbType = DbType.Time; break;
                case PrimitiveTypeKind.Guid: p.DbType = DbType.Guid; break;
            }
            return p;
        }

        #endregion
    }
}
