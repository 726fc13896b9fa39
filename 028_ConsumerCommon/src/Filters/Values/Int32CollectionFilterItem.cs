/*
 * Collection filter over int values; it adds only constructors, so its operator defaults to In.
 */
using Consumer.Abstractions.Data;
using System.Collections.Generic;

namespace Consumer.Common.Filters.Values
{
    public class Int32CollectionFilterItem : CollectionFilterItem<int>
    {
        public Int32CollectionFilterItem()
        {
        }

        public Int32CollectionFilterItem(ITableColumn filterColumn, IEnumerable<int> values)
            : base(filterColumn, values)
        {
        }
    }
}
