/*
 * Collection filter over decimal values; it adds only constructors, so its operator defaults to
 * In.
 */
using Consumer.Abstractions.Data;
using System.Collections.Generic;

namespace Consumer.Common.Filters.Values
{
    public class DecimalCollectionFilterItem : CollectionFilterItem<decimal>
    {
        public DecimalCollectionFilterItem()
        {
        }

        public DecimalCollectionFilterItem(ITableColumn filterColumn, IEnumerable<decimal> values)
            : base(filterColumn, values)
        {
        }
    }
}
