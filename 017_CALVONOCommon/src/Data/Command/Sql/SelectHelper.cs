using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Consumer.Abstractions.Data.V2;

namespace CALVONO.Common.Data.Command.Sql
{
    /// <summary>
    /// Puts a select together from a <see cref="CommandQuery"/> and the filter and order texts,
    /// with Firebird paging (FIRST/SKIP right after SELECT).
    /// </summary>
    public static class SelectHelper
    {
        private static readonly Regex inicioSelect = new Regex(@"^\s*select\b", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// "first {Take} skip {Skip}" for options that page (IPaginationOptions), "" otherwise.
        /// Both are typed integers, so they are written as literals.
        /// </summary>
        public static string GetSqlTextPagination(object options)
        {
            var paginacao = options as IPaginationOptions;
            if (paginacao == null)
                return string.Empty;

            var partes = new List<string>();
            if (paginacao.Take.HasValue)
                partes.Add("first " + Math.Max(0, paginacao.Take.Value).ToString(CultureInfo.InvariantCulture));
            if (paginacao.Skip.HasValue && paginacao.Skip.Value > 0)
                partes.Add("skip " + paginacao.Skip.Value.ToString(CultureInfo.InvariantCulture));

            return string.Join(" ", partes);
        }

        /// <summary>
        /// Finds the alias a table takes in the query (case-insensitive); a null table name gives
        /// the only alias when there is exactly one, otherwise no alias.
        /// </summary>
        public static string GetAlias(IEnumerable<NameAlias> aliases, string tableName)
        {
            var lista = aliases?.Where(a => a != null).ToList() ?? new List<NameAlias>();
            if (string.IsNullOrEmpty(tableName))
                return lista.Count == 1 ? lista[0].Alias : null;
            if (lista.Count == 0)
                return null;

            var encontrado = lista.FirstOrDefault(a => string.Equals(a.Name, tableName, StringComparison.OrdinalIgnoreCase))
                ?? lista.FirstOrDefault(a => string.Equals(a.Alias, tableName, StringComparison.OrdinalIgnoreCase));
            if (encontrado == null)
                throw new ArgumentException($"A tabela '{tableName}' não faz parte da consulta.", nameof(tableName));

            return encontrado.Alias;
        }

        /// <summary>"alias.COLUNA" for a column given as "Tabela.Coluna" or as "Coluna".</summary>
        public static string GetColumnText(IEnumerable<NameAlias> aliases, string tableName, string columnName)
        {
            string alias = GetAlias(aliases, tableName);
            SqlCmdPredicate.ValidarIdentificador(columnName);
            return string.IsNullOrEmpty(alias) ? columnName : SqlCmdPredicate.ValidarIdentificador(alias) + "." + columnName;
        }

        /// <summary>One "alias.COLUNA asc|desc" per order, in the given order.</summary>
        public static IList<string> CreateOrderList(IList<NameAlias> aliases, IEnumerable<SortOption> orders)
        {
            var lista = new List<string>();
            if (orders == null)
                return lista;

            foreach (var order in orders.Where(o => o != null))
            {
                string tabela = null;
                string coluna = order.ColumnName;
                int ponto = coluna?.LastIndexOf('.') ?? -1;
                if (ponto > 0)
                {
                    tabela = coluna.Substring(0, ponto);
                    coluna = coluna.Substring(ponto + 1);
                }

                string direcao = order.SortDirection == SortDirections.Desc ? "desc" : "asc";
                lista.Add(GetColumnText(aliases, tabela, coluna) + " " + direcao);
            }

            return lista;
        }

        /// <summary>The ORDER BY text ("order by ..." when incluirOrderBy), or "" without orders.</summary>
        public static string CreateSqlOrder(IList<NameAlias> aliases, IEnumerable<SortOption> orders, bool incluirOrderBy)
        {
            var lista = CreateOrderList(aliases, orders);
            if (lista.Count == 0)
                return string.Empty;

            return (incluirOrderBy ? "order by " : string.Empty) + string.Join(", ", lista);
        }

        /// <summary>
        /// The query text with paging after SELECT, the filters (joined with and) as WHERE and the
        /// orders as ORDER BY. Filters and orders are texts made from parameters and checked
        /// identifiers, never from values.
        /// </summary>
        public static string CreateCommand(CommandQuery query, IList<string> filters, IList<string> orders, IPaginationOptions pagination)
        {
            if (query == null)
                throw new ArgumentNullException(nameof(query));

            string texto = query.SqlText ?? string.Empty;
            string paginacao = GetSqlTextPagination(pagination);
            if (!string.IsNullOrEmpty(paginacao))
            {
                var inicio = inicioSelect.Match(texto);
                if (!inicio.Success)
                    throw new InvalidOperationException("A paginação precisa de uma consulta iniciada por select.");
                texto = texto.Substring(0, inicio.Length) + " " + paginacao + " " + texto.Substring(inicio.Length);
            }

            var sql = new StringBuilder(texto.TrimEnd());

            var filtros = filters?.Where(f => !string.IsNullOrWhiteSpace(f)).ToList();
            if (filtros?.Count > 0)
            {
                sql.AppendLine();
                sql.Append("where ");
                sql.Append(string.Join(" and ", filtros.Select(f => "(" + f.Trim() + ")")));
            }

            var ordens = orders?.Where(o => !string.IsNullOrWhiteSpace(o)).ToList();
            if (ordens?.Count > 0)
            {
                sql.AppendLine();
                sql.Append("order by ");
                sql.Append(string.Join(", ", ordens));
            }

            return sql.ToString();
        }
    }
}
