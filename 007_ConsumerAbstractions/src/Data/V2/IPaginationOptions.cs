/*
 * Nullable Skip and Take counts used for paging a result set.
 */
namespace Consumer.Abstractions.Data.V2
{
    public interface IPaginationOptions
    {
        int? Skip { get; set; }
        int? Take { get; set; }
    }
}
