/*
 * A filter condition that matches a column against a set of typed values, with the operator
 * defaulting to In.
 */
using Consumer.Abstractions.Data;
using Consumer.Abstractions.Data.Filters;
using System.Collections.Generic;
using System.Linq;

namespace Consumer.Common.Filters
{
    public class CollectionFilterItem<T> : ICollectionFilterItem
    {
        public ITableColumn Column { get; set; }

        public IEnumerable<T> Values { get; set; }

        public FilterOperators Operator { get; set; } = FilterOperators.In;

        public CollectionFilterItem()
        {
        }

        public CollectionFilterItem(ITableColumn filterColumn, IEnumerable<T> values)
        {
            Column = filterColumn;
            this.Values = values;
        }

        /// <summary>
        /// Boxes each value into a new list for callers that don't know T; a null Values yields
        /// null rather than an empty list.
        /// </summary>
        public List<object> GetValues()
        {
            return Values == null ? null : Values.Cast<object>().ToList();
        }
    }
}
