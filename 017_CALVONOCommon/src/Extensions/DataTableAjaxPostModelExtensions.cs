/*
 * Translates a DataTableAjaxPostModel request into the paging and sorting objects of a
 * SearchSpecification. Pagination comes from the request's length and start, and the sort comes
 * from the first order entry only, resolved to a column through its index; GetSearchSpecification
 * composes both.
 */
using CALVONO.Common.Data;

using System.Linq;

namespace CALVONO.Common.Extensions
{
    public static class DataTableAjaxPostModelExtensions
    {
        public static Pagination GetPagination(this DataTableAjaxPostModel self)
        {
            // Page size (length) and offset (start) are handed to GetPaginationBySkipCount, which
            // decides how they become a page.
            return Pagination.GetPaginationBySkipCount(self.length, self.start);
        }

        public static SortOption GetSortOption(this DataTableAjaxPostModel self)
        {
            SortOption sortOption = null;

            var order = self.order.FirstOrDefault();
            // No order entry means no sort; the generic overload then also returns null.
            if (order == null)
            {
                return sortOption;
            }

            // order.column is an index into columns, whose data value becomes the sort column
            // name; an index out of range throws.
            var column = self.columns[order.column];

            // Only "asc", ignoring case, sorts ascending; any other dir, even "asc " with a space,
            // sorts descending.
            sortOption = new SortOption()
            {
                ColumnName = column.data, SortDirection = (
                order.dir.ToLower() == "asc" ? SortDirections.Ascending : SortDirections.Descending) };

            return sortOption;
        }

        public static SortOption<T> GetSortOption<T>(this DataTableAjaxPostModel self)
        {
            SortOption so = self.GetSortOption();
            if (so == null)
            {
                return null;
            }

            return new SortOption<T>()
            {
                ColumnName = so.ColumnName,
                SortDirection = so.SortDirection
            };
        }

        public static SearchSpecification<T> GetSearchSpecification<T>(this DataTableAjaxPostModel self)
        {
            return new SearchSpecification<T>()
            {
                Pagination = self.GetPagination(),
                SortOption = self.GetSortOption<T>(),
            };
        }
    }
}
