/*
 * Pairs a filter operator with its display text, which comes from the enum's description unless a
 * non-empty label is given.
 */
using Consumer.Abstractions.Data.Filters;
using CALVONO.Common;

namespace Consumer.Common.Filters
{
    public class DisplayFilterOperator : IDisplayFilterOperator
    {
        public FilterOperators Operator { get; set; }
        public string Text { get; set; }

        public DisplayFilterOperator()
        {
        }

        public DisplayFilterOperator(FilterOperators filterOperator)
        {
            Operator = filterOperator;
            Text = EnumHelper.GetDescription(filterOperator);
        }

        public DisplayFilterOperator(FilterOperators filterOperator, string text)
            : this(filterOperator)
        {
            // Null or empty text keeps the description set by the chained constructor.
            if (!string.IsNullOrEmpty(text))
            {
                Text = text;
            }
        }
    }
}
