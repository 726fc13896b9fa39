/*
 * Single-value filter holding a nullable DateTime; GetValue boxes it, so a missing date comes back
 * as null and a set one as a boxed DateTime.
 */
using Consumer.Abstractions.Data;
using Consumer.Abstractions.Data.Filters;
using System;

namespace Consumer.Common.Filters.Values
{
    public class DateTimeFilterItem : SingleFilterItem
    {
        public DateTime? Value { get; set; }

        public DateTimeFilterItem()
        {
        }

        public DateTimeFilterItem(ITableColumn tableColumn, FilterOperators filterOperator, DateTime? value)
        {
            Column = tableColumn;
            Operator = filterOperator;
            Value = value;
        }

        public override object GetValue()
        {
            return Value;
        }
    }
}
