/*
 * Provides paging and multi-key sorting for IQueryable sources. PageParam caps the page size, and
 * QueryObjectParams adds a list of SortParam. SortingExtension.GetOrdering applies those keys in
 * order, the first as OrderBy and later ones as ThenBy, building expression trees from
 * property-path strings. QueryResult pairs a sequence of entities with a count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace CALVONO.Common.Data.Patterns
{
    public class PageParam
    {
        private const int maxPageSize = 50;
        private int _pageSize = 10;
        public int PageNumber { get; set; } = 1;
        public int PageSize
        {
            get => _pageSize;
            // Requests above 50 are clamped to 50; zero or negative values pass through unchanged.
            set => _pageSize = value > maxPageSize ? maxPageSize : value;
        }
    }

    public class QueryObjectParams : PageParam
    {
        public List<SortParam> SortingParams { get; set; }
    }

    public class QueryResult<T>
    {
        public QueryResult()
        {

        }
        public QueryResult(IEnumerable<T> entities, int totalCount)
        {
            TotalCount = totalCount;
            Entities = entities;
        }
        public IEnumerable<T> Entities { get; set; }
        public int TotalCount { get; set; }
    }

    public static class SortingExtension
    {
        /// <summary>
        /// Returns the source unchanged for a null or empty list. For [Nome, (Preco, descending
        /// true)] the result is OrderBy(Nome).ThenByDescending(Preco). The calls bind to this
        /// class's private string-based overloads, not to Queryable's lambda-based ones.
        /// </summary>
        public static IQueryable<T> GetOrdering<T>(IQueryable<T> source, List<SortParam> SortParams)
        {
            if (SortParams == null || SortParams.Count == 0)
            {
                return source;
            }

            IOrderedQueryable<T> os = null;
            foreach (var sort in SortParams)
            {
                if (os == null)
                {
                    os = sort.SortOrderDescending == null || (bool)!sort.SortOrderDescending ? source.OrderBy(sort.OrderProperty) : source.OrderByDescending(sort.OrderProperty);
                }
                else
                {
                    os = sort.SortOrderDescending == null || (bool)!sort.SortOrderDescending ? os.ThenBy(sort.OrderProperty) : os.ThenByDescending(sort.OrderProperty);
                }
            }
            return os;
        }

        /// <summary>
        /// Builds x =&gt; x.A.B for a dotted path such as "Cliente.Nome", one PropertyOrField per
        /// segment, so an unknown member throws ArgumentException. It then calls Queryable's
        /// OrderBy, ThenBy or their Descending forms by name, with the key type taken from the last
        /// member.
        /// </summary>
        private static IOrderedQueryable<T> OrderingHelper<T>(
                            IQueryable<T> source, string propertyName, bool descending, bool anotherLevel)
        {
            ParameterExpression param = Expression.Parameter(typeof(T), "x");

            Expression body = param;
            string[] paths = propertyName.Split('.');
            foreach (var property in paths)
            {
                body = Expression.PropertyOrField(body, property);
            }

            LambdaExpression sort = Expression.Lambda(body, param);
            MethodCallExpression call = Expression.Call(
                typeof(Queryable),
                (!anotherLevel ? "OrderBy" : "ThenBy")
                + (descending ? "Descending" : string.Empty),
                new[] { typeof(T), body.Type },
                source.Expression,
                Expression.Quote(sort));

            return (IOrderedQueryable<T>)source.Provider.CreateQuery<T>(call);
        }

        private static IOrderedQueryable<T> OrderBy<T>(this IQueryable<T> source, string propertyName)
        {
            return OrderingHelper(source, propertyName, false, false);
        }

        private static IOrderedQueryable<T> OrderByDescending<T>(this IQueryable<T> source, string propertyName)
        {
            return OrderingHelper(source, propertyName, true, false);
        }

        private static IOrderedQueryable<T> ThenBy<T>(this IOrderedQueryable<T> source, string propertyName)
        {
            return OrderingHelper(source, propertyName, false, true);
        }

        private static IOrderedQueryable<T> ThenByDescending<T>(this IOrderedQueryable<T> source, string propertyName)
        {
            return OrderingHelper(source, propertyName, true, true);
        }
    }

    public class SortParam
    {
        /// <summary>
        /// Null sorts ascending, the same as false.
        /// </summary>
        public bool? SortOrderDescending { get; set; }

        public string OrderProperty { get; set; }
    }
}
