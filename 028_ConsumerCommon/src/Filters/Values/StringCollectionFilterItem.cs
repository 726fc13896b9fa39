/*
 * Collection filter over string values; it adds only constructors, so its operator defaults to In.
 */
using Consumer.Abstractions.Data;
using System.Collections.Generic;

namespace Consumer.Common.Filters.Values
{
    public class StringCollectionFilterItem : CollectionFilterItem<string>
    {
        public StringCollectionFilterItem()
        {
        }

        public StringCollectionFilterItem(ITableColumn filterColumn, IEnumerable<string> value)
            : base(filterColumn, value)
        {
        }
    }
}
