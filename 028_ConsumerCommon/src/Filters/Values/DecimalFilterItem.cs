/*
 * Single-value filter holding a nullable decimal; GetValue boxes it and returns null when no value
 * was given.
 */
using Consumer.Abstractions.Data;
using Consumer.Abstractions.Data.Filters;

namespace Consumer.Common.Filters.Values
{
    public class DecimalFilterItem : SingleFilterItem
    {
        public decimal? Value { get; set; }

        public DecimalFilterItem()
        {
        }

        public DecimalFilterItem(ITableColumn tableColumn, FilterOperators filterOperator, decimal? value)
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
