/*
 * Filter comparison operators in which each base member carries a Description attribute holding
 * its symbol text. The aliases below share an integer with a base member, so Igual, EqualTo and
 * Equal all equal Equals (0). Because of this, a switch cannot list two of them as separate cases.
 * Enum.ToString on a shared value may return any of its names, while Enum.Parse of any alias
 * yields the same value.
 */
using System.ComponentModel;

namespace Consumer.Abstractions.Data.Filters
{
    public enum FilterOperators
    {
        [Description("=")]
        Equals,
        [Description("<>")]
        NotEqualTo,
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
        /// IsNull and IsNotNull have no Description attribute, so a lookup of that attribute on
        /// these fields finds none.
        /// </summary>
        IsNull,
        IsNotNull,

        // Other names the callers use for the same operators (same values and descriptions).
        [Description("=")] Equal = Equals,
        [Description("=")] EqualTo = Equals,
        [Description("=")] Igual = Equals,
        [Description("<>")] NotEqual = NotEqualTo,
        [Description("<>")] Diferente = NotEqualTo,
        [Description("...")] Contem = Contains,
        [Description("<")] SmallerThan = LessThan,
        [Description("<")] MenorQue = LessThan,
        [Description("<=")] LessThanOrEqual = LessThanOrEqualTo,
        [Description("<=")] SmallerThanEquals = LessThanOrEqualTo,
        [Description("<=")] SmallerOrEqual = LessThanOrEqualTo,
        [Description("<=")] MenorOuIgualQue = LessThanOrEqualTo,
        [Description(">")] MaiorQue = GreaterThan,
        [Description(">=")] GreaterThanOrEqual = GreaterThanOrEqualTo,
        [Description(">=")] GreaterThanEquals = GreaterThanOrEqualTo,
        [Description(">=")] GreaterOrEqual = GreaterThanOrEqualTo,
        [Description(">=")] MaiorOuIgualQue = GreaterThanOrEqualTo,
        IsDbNull = IsNull,
        IsNotDbNull = IsNotNull
    }
}
