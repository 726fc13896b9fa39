/*
 * Single-value filter holding a nullable int; GetValue boxes it and returns null when no value was
 * given.
 */
using Consumer.Abstractions.Data;
using Consumer.Abstractions.Data.Filters;

namespace Consumer.Common.Filters.Values
{
    public class Int32FilterItem : SingleFilterItem
    {
        public int? Value { get; set; }

        public Int32FilterItem()
        {
        }

        public Int32FilterItem(ITableColumn tableColumn, FilterOperators filterOperator, int? value)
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
