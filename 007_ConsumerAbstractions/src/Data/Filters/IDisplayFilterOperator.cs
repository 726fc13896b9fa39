/*
 * Pairs a FilterOperators value with the text shown for it.
 */
namespace Consumer.Abstractions.Data.Filters
{
    public interface IDisplayFilterOperator
    {
        FilterOperators Operator { get; set; }
        string Text { get; set; }
    }
}
