using System;
using System.Collections.Generic;
using System.Linq;
using Consumer.Abstractions.Data.Filters;
using Consumer.Abstractions.Data.Sql;

namespace CALVONO.Common.Data.Command.Sql.Extensions
{
    /// <summary>
    /// Turns filter items into WHERE conditions over a query's aliases, every value bound as a
    /// parameter.
    /// </summary>
    public static class SqlCmdExtensions
    {
        private const string PrefixoPadrao = "Filtro";

        /// <summary>
        /// One predicate per filter item, written against the alias its column's table takes in
        /// the query. Parameters are named "@{prefixo}{n}" ("@Filtro0", "@Filtro1"…; In gives
        /// "@Filtro2_0", "@Filtro2_1"…).
        /// </summary>
        public static IList<ISqlCmdPredicate> CreatePredicates(this IEnumerable<IFilterItem> filters, IList<NameAlias> aliases, string prefixoParametro)
        {
            var lista = new List<ISqlCmdPredicate>();
            if (filters == null)
                return lista;

            string prefixo = "@" + SqlCmdPredicate.ValidarIdentificador(string.IsNullOrEmpty(prefixoParametro) ? PrefixoPadrao : prefixoParametro.TrimStart('@'));
            int indice = 0;

            foreach (var filtro in filters.Where(f => f != null))
            {
                if (filtro.Column == null)
                    throw new ArgumentException("Filtro sem coluna.", nameof(filters));

                string alias = SelectHelper.GetAlias(aliases, filtro.Column.TableName);
                string nome = prefixo + indice.ToString(System.Globalization.CultureInfo.InvariantCulture);
                var parametros = new List<ISqlCmdParam>();

                if (filtro is ICollectionFilterItem colecao)
                {
                    var valores = colecao.GetValues() ?? new List<object>();
                    for (int i = 0; i < valores.Count; i++)
                        parametros.Add(new SqlCmdParam(nome + "_" + i, valores[i]));
                }
                else if (filtro is ISingleFilterItem unico)
                {
                    parametros.Add(new SqlCmdParam(nome, unico.GetValue()));
                }

                lista.Add(new ColumnSqlCmdPredicate(alias, filtro.Column.ColumnName, filtro.Operator, parametros.ToArray()));
                indice++;
            }

            return lista;
        }

        /// <summary>The condition text of each predicate.</summary>
        public static IList<string> CreateFilterList(this IEnumerable<ISqlCmdPredicate> predicates)
        {
            return predicates?.Where(p => p != null).Select(Texto).ToList() ?? new List<string>();
        }

        /// <summary>The parameters the predicates' texts name, in order.</summary>
        public static IList<ISqlCmdParam> CreateParameters(this IEnumerable<ISqlCmdPredicate> predicates)
        {
            return predicates?.Where(p => p != null).SelectMany(Parametros).ToList() ?? new List<ISqlCmdParam>();
        }

        /// <summary>
        /// "where a and b" (or "and a and b" when the statement already has a WHERE) with the
        /// parameters; null when there is no predicate.
        /// </summary>
        public static ISqlCmd CreateSqlCondition(this IEnumerable<ISqlCmdPredicate> predicates, bool existWhere)
        {
            var lista = predicates?.Where(p => p != null).ToList();
            if (lista == null || lista.Count == 0)
                return null;

            var texto = string.Join(" and ", lista.Select(p => "(" + Texto(p).Trim() + ")"));
            var cmd = new SqlCmd((existWhere ? "  and " : "where ") + texto);
            cmd.Parameters.AddRange(lista.SelectMany(Parametros));
            return cmd;
        }

        /// <summary>The filter items as a condition over the aliases (see the overload above).</summary>
        public static ISqlCmd CreateSqlCondition(this IEnumerable<IFilterItem> filters, IList<NameAlias> aliases, bool existWhere)
        {
            return filters.CreatePredicates(aliases, null).CreateSqlCondition(existWhere);
        }

        private static string Texto(ISqlCmdPredicate predicate)
        {
            if (predicate is SqlCmdPredicate p)
                return p.SqlText;
            if (predicate is ISqlCmd cmd)
                return cmd.SqlText;
            throw new NotSupportedException($"Predicado sem texto SQL: {predicate.GetType().Name}.");
        }

        private static IEnumerable<ISqlCmdParam> Parametros(ISqlCmdPredicate predicate)
        {
            if (predicate is SqlCmdPredicate p)
                return p.ParametrosUsados;
            return predicate.Parameters ?? Enumerable.Empty<ISqlCmdParam>();
        }
    }
}
