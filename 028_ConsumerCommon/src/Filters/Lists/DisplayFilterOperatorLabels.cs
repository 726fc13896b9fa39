/*
 * Optional caption per comparison operator; any caption left null or empty makes
 * DisplayFilterOperatorList fall back to the operator's enum description.
 */
namespace Consumer.Common.Filters.Lists
{
    public class DisplayFilterOperatorLabels
    {
        public string EqualsText { get; set; }

        public string NotEqualToText { get; set; }

        public string ContainsText { get; set; }

        public string LessThanText { get; set; }

        public string LessThanOrEqualToText { get; set; }

        public string GreaterThanText { get; set; }

        public string GreaterThanOrEqualToText { get; set; }

        public DisplayFilterOperatorLabels()
        {
        }
    }
}
