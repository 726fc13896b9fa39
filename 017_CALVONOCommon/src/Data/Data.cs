/*
 * Holds the building blocks for data queries: a SQL command holder, a search specification that
 * pairs a filter expression with optional sorting and paging, request models bound from the
 * DataTables jQuery plugin, and helpers that turn a list of values into a parameterized SQL
 * fragment. ListQueryFilterParameter fills a FilterParameterResult whose Sql text names the same
 * parameters as its Parameters dictionary, so callers must add both to one command. SortOption
 * renders a "column direction" clause or, through its generic subclass, a property accessor, and
 * Pagination keeps page number and skip count consistent with each other.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using CALVONO.Common.Data.Patterns;
using CALVONO.Common.Extensions;

namespace CALVONO.Common.Data
{
    public class GenericDbCommand
    {
        public GenericDbCommand()
        {
        }

        public GenericDbCommand(string commandText) : this()
        {
            this.CommantText = commandText;
        }

        public string CommantText { get; set; }

        /// <summary>
        /// Starts as an empty list, so parameters can be added without a null check.
        /// </summary>
        public List<IDataParameter> Parameters { get; set; } = new List<IDataParameter>();
    }

    public class SearchSpecification<T>
    {
        /// <summary>
        /// Expression para filtros customizados em tempo de execução.
        /// </summary>
        public Expression<Func<T, bool>> SearchExpression { get; set; }

        // Nullable! To say the sorting isn't required!
        public SortOption<T> SortOption { get; set; }

        // Nullable! To say the paging isn't required!
        public Pagination Pagination { get; set; }

        public SearchSpecification()
        {
        }
    }

    /// <summary>
    /// Essa classe pertence ao DataTable jQuery plugin. Ela possui uma infinidade de opções para paginação, ordenação e filtragem.
    /// Veja o link abaixo.
    /// https://datatables.net/
    /// O server-side-paging library do nuget utiliza essa class para recuperar os valores do DataTable jQuery.
    ///
    /// </summary>
    public class DataTableAjaxPostModel
    {
        // properties are not capital due to json mapping
        public int draw { get; set; }
        /// <summary>
        /// In the DataTables server-side protocol, start is the index of the first row requested
        /// and length is the number of rows wanted.
        /// </summary>
        public int start { get; set; }
        public int length { get; set; }
        public List<Column> columns { get; set; }
        public Search search { get; set; }
        public List<Order> order { get; set; }
    }

    /// <summary>
    /// Reperesentação das colunas da tabela, parte do DataTable jQuery.
    /// </summary>
    public class Column
    {
        // properties are not capital due to json mapping
        public string data { get; set; }
        public string name { get; set; }
        public bool searchable { get; set; }
        public bool orderable { get; set; }
        public Search search { get; set; }
    }

    public class Search
    {
        // properties are not capital due to json mapping
        public string value { get; set; }
        public string regex { get; set; }
    }

    public class Order
    {
        // properties are not capital due to json mapping
        public int column { get; set; }
        public string dir { get; set; }
    }

    public class ListQueryFilterParameter
    {
        public static FilterParameterResult<TValue> GenerateFilterParameter<TValue>(string tableAlias, string fieldName, IList<TValue> values)
        {
            FilterParameterResult<TValue> result = new FilterParameterResult<TValue>();

            if (values.Count == 0)
            {
                return result;
            }

            string identificadorCampo = tableAlias + "." + fieldName;
            string parametro = "";
            string filtro = "";
            StringBuilder query = new StringBuilder();
            query.Append("( ");

            for (int i = 0; i < values.Count; i++)
            {
                // Names restart at index 0 on every call, so combining two calls for the same
                // field in one command gives the same parameter names.
                parametro = string.Format("@{0}{1}", fieldName, i);
                filtro = identificadorCampo + " = " + parametro;

                if (i > 0)
                {
                    query.Append(" or ");
                }
                query.Append(filtro);

                result.AddParameter(parametro, values[i]);
            }

            query.Append(" )");
            result.Sql = query.ToString();

            return result;
        }

        public static FilterParameterResult<TValue> GenerateInFilterParameter<TValue>(string tableAlias, string fieldName, IList<TValue> values)
        {
            FilterParameterResult<TValue> result = new FilterParameterResult<TValue>();
            string parametroNome = "";

            if (values.Count == 0)
            {
                return result;
            }

            StringBuilder parametrosIn = new StringBuilder();
            for (int i = 0; i < values.Count; i++)
            {
                parametroNome = string.Format("@{0}{1}", fieldName, i);

                if (i > 0)
                {
                    parametrosIn.Append(", ");
                }

                parametrosIn.Append(parametroNome);
                result.AddParameter(parametroNome, values[i]);
            }

            result.Sql = tableAlias + "." + fieldName + " in (" + parametrosIn.ToString() + ")";

            return result;
        }

        public static FilterParameterResult<TValue> GenerateInParameters<TValue>(string paramName, IList<TValue> values)
        {
            var result = new FilterParameterResult<TValue>();
            if (values == null || !values.Any())
            {
                return result;
            }

            string parametroNome;
            StringBuilder parametrosIn = new StringBuilder();
            for (int i = 0; i < values.Count; i++)
            {
                parametroNome = string.Format("@{0}{1}", paramName, i);
                if (i > 0)
                {
                    parametrosIn.Append(", ");
                }

                parametrosIn.Append(parametroNome);
                result.AddParameter(parametroNome, values[i]);
            }

            result.Sql = string.Format("{0}", parametrosIn);
            return result;
        }
    }

    public class FilterParameterResult<TValue>
    {
        public FilterParameterResult()
        {
            Parameters = new Dictionary<string, TValue>();
        }

        public string Sql { get; internal set; }
        public Dictionary<string, TValue> Parameters { get; set; }

        /// <summary>
        /// Dictionary.Add throws on a repeated name; within one call the index suffix keeps every
        /// name distinct.
        /// </summary>
        public void AddParameter(string name, TValue value)
        {
            Parameters.Add(name, value);
        }
    }

    public class SortOption<T> : SortOption
    {
        /// <summary>
        /// Calls GetPropertyFunc on ColumnName on every read; a null or empty ColumnName throws
        /// NullReferenceException instead.
        /// </summary>
        public Func<T, object> SortColumnFunc
        {
            get
            {
                if (string.IsNullOrEmpty(ColumnName))
                {
                    throw new NullReferenceException("ColumnName não pode ser nulo!");
                }
                else
                {
                    return ColumnName.GetPropertyFunc<T>();
                }
            }
        }
    }

    public class SortOption
    {
        public string ColumnName { get; set; }

        public SortDirections SortDirection { get; set; }

        /// <summary>
        /// Column Nome with Desc gives "Nome desc"; any other direction gives "asc".
        /// </summary>
        public string Expression
        {
            get
            {
                string direction = "asc";
                if (SortDirection == SortDirections.Desc)
                {
                    direction = "desc";
                }

                return ColumnName + " " + direction;
            }
        }
    }

    public class Pagination
    {
        public int PageSize { get; set; }

        public int PageNumber { get; set; }

        public int SkipCount { get; set; }

        /// <summary>
        /// Private, so instances come only from Calculate, which sets PageNumber and SkipCount
        /// together.
        /// </summary>
        private Pagination(int pageSize)
        {
            PageSize = pageSize;
        }

        public static Pagination Calculate(int pageSize, int? pageNumb, int? skipCnt)
        {
            Pagination result = new Pagination(pageSize);

            if (pageNumb != null)
            {
                result.PageNumber = pageNumb.Value;
                // A page number wins over a skip count: page 3 with size 20 gives skip 40.
                result.SkipCount = (pageNumb.Value - 1) * pageSize;
            }
            else if (skipCnt != null)
            {
                result.SkipCount = skipCnt.Value;
                // Integer division: skip 45 with size 20 gives page 3, while the exact skip of 45
                // is kept. A pageSize of zero throws DivideByZeroException here.
                result.PageNumber = skipCnt.Value / pageSize + 1;
            }
            else
            {
                // With neither value given, it recurses once to page 1, skip 0.
                result = Calculate(pageSize, 1, null);
            }

            return result;
        }

        public static Pagination GetPaginationByCurrentPage(int pageSize, int currentPage)
        {
            return Calculate(pageSize, currentPage, null);
        }

        public static Pagination GetPaginationBySkipCount(int pageSize, int skipCount)
        {
            return Calculate(pageSize, null, skipCount);
        }
    }
}
