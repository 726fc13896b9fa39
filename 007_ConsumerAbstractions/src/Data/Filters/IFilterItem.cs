/*
 * Base filter contract: the table column to test and the operator to apply.
 */
namespace Consumer.Abstractions.Data.Filters
{
    public interface IFilterItem
    {
        ITableColumn Column { get; set; }
        FilterOperators Operator { get; set; }
    }
}
