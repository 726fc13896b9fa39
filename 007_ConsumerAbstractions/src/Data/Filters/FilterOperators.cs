using System.ComponentModel;

namespace Consumer.Abstractions.Data.Filters
{
    public enum FilterOperators
    {
        [Description("=")]
        Equals,
        [Description("<>")]
        NotEqualTo,
        /// <summary>
        /// Contains has no operator symbol of its own, unlike the comparisons around it.
        /// </summary>
        [Description("...")]
        Contains,
        [Description("<")]
        LessThan,
        [Description("<=")]
        LessThanOrEqualTo,
        [Description(">")]
        GreaterThan,
        [Description(">=")]
        GreaterThanOrEqualTo,
        [Description("In")]
        In,
        /// <summary>
        /// IsNull and IsNotNull carry no Description, so they have no symbol text.
        /// </summary>
        IsNull,
        IsNotNull
    }
}
