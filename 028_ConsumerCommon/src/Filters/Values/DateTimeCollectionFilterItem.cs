/*
 * Collection filter over DateTime values; it adds only constructors to the generic base, so its
 * operator defaults to In.
 */
using Consumer.Abstractions.Data;
using System;
using System.Collections.Generic;

namespace Consumer.Common.Filters.Values
{
    public class DateTimeCollectionFilterItem : CollectionFilterItem<DateTime>
    {
        public DateTimeCollectionFilterItem()
        {
        }

        public DateTimeCollectionFilterItem(ITableColumn filterColumn, IEnumerable<DateTime> values)
            : base(filterColumn, values)
        {
        }
    }
}
