/*
 * Filter item whose comparison value is the single object from GetValue.
 */
namespace Consumer.Abstractions.Data.Filters
{
    public interface ISingleFilterItem : IFilterItem
    {
        object GetValue();
    }
}
