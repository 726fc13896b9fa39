/*
 * Single-value filter holding a string; GetValue returns it unchanged, null included.
 */
using Consumer.Abstractions.Data;
using Consumer.Abstractions.Data.Filters;

namespace Consumer.Common.Filters.Values
{
    public class StringFilterItem : SingleFilterItem
    {
        public string Value { get; set; }

        public StringFilterItem()
        {
        }

        public StringFilterItem(ITableColumn tableColumn, FilterOperators filterOperator, string value)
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
