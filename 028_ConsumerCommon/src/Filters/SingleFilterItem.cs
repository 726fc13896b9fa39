/*
 * Base for filters that compare one column with a single value through one operator; subclasses
 * hold the typed value and box it through GetValue.
 */
using Consumer.Abstractions.Data;
using Consumer.Abstractions.Data.Filters;

namespace Consumer.Common.Filters
{
    public abstract class SingleFilterItem : ISingleFilterItem
    {
        public ITableColumn Column { get; set; }
        public FilterOperators Operator { get; set; }

        protected SingleFilterItem()
        {
        }

        public abstract object GetValue();
    }
}
