/*
 * Filter item whose comparison values come as a list from GetValues.
 */
using System.Collections.Generic;

namespace Consumer.Abstractions.Data.Filters
{
    public interface ICollectionFilterItem : IFilterItem
    {
        List<object> GetValues();
    }
}
