/*
 * Sort order values, where Ascending and Descending alias Asc and Desc.
 */
namespace CALVONO.Common.Data
{
    public enum SortDirections
    {
        Asc,
        Desc,
        Ascending = Asc,
        Descending = Desc
    }
}
