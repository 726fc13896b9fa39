using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Enums;
using System.Linq.Expressions;

namespace ComandaApp.Infrastructure.Persistence.Extensions
{
    /// <summary>
    /// Extends IQueryable to apply query operations.
    /// </summary>
    public static class QueryableExtensions
    {
        /// <summary>
        /// Filter ProductDetail entities based on the SalesPlatform enum.
        /// </summary>
        /// <param name="query">The queryable to filter.</param>
        /// <param name="platform">The platform to filter by.</param>
        /// <returns>A queryable to ProductDetail.</returns>
        public static IQueryable<ProductDetail> ApplyPlatformFilter(
            this IQueryable<ProductDetail> query,
            SalesPlatform platform) => platform switch
            {
                SalesPlatform.Any => query,
                SalesPlatform.DesktopPdv => query.Where(pd => pd.Desktop == 1),
                SalesPlatform.MobileCommand => query.Where(pd => pd.MobileCommand == 1),
                SalesPlatform.DigitalMenu => query.Where(pd => pd.DigitalMenu == 1),
                SalesPlatform.Online => query.Where(pd => pd.OnlineMenu == 1),
                _ => query
            };

        /// <summary>
        /// Filter IQueryable based on the TagId field.
        /// </summary>
        /// <param name="query">The queryable to filter.</param>
        /// <param name="categoryId">The ID to filter by. Can be null.</param>
        /// <param name="tagSelector">The expression that selects the TagId property.</param>
        /// <returns>A filtered queryable.</returns>
        public static IQueryable<T> ApplyCategoryFilter<T>(
            this IQueryable<T> query,
            int? categoryId,
            Expression<Func<T, int>> tagSelector)
        {
            // A missing, zero or negative id means no category filter, so the query comes back
            // unchanged rather than matching nothing.
            if (!categoryId.HasValue || categoryId.Value <= 0)
            {
                return query;
            }
            // The selector's own parameter is reused so the new body still binds to the same
            // lambda argument; a fresh parameter would leave the body referring to an unbound one.
            var parameter = tagSelector.Parameters[0];
            // Builds "selector == categoryId" as an expression tree so the provider can translate
            // it to SQL instead of running a delegate in memory.
            var body = Expression.Equal(tagSelector.Body, Expression.Constant(categoryId.Value));
            var lambda = Expression.Lambda<Func<T, bool>>(body, parameter);
            return query.Where(lambda);
        }

        /// <summary>
        /// Filter IQueryable based on standard product rules.
        /// </summary>
        /// <param name="query">The queryable to filter.</param>
        /// <param name="productTypes">IDs of valid product types.</param>
        /// <returns>Filtered queryable.</returns>
        public static IQueryable<Product> ApplyDefaultProductRules(this IQueryable<Product> query, List<int> productTypes)
        {
            // A product passes only when neither flag equals 83 and its type id is in the list. A
            // null type id is compared as 0, so it passes only if 0 is in the list; an empty list
            // lets nothing through.
            return query.Where(p => p.BySizeOrWeight != 83 &&
                                    p.Discontinued != 83 &&
                                    productTypes.Contains(p.ProductTypeId.GetValueOrDefault()));
        }

        /// <summary>
        /// Filter IQueryable based on standard product detail rules.
        /// </summary>
        /// <param name="query">The queryable to filter.</param>
        /// <returns>Filtered queryable.</returns>
        public static IQueryable<ProductDetail> ApplyDefaultProductDetailRules(this IQueryable<ProductDetail> query)
        {
            // A detail stays listed only while both dates are null; setting either one hides it
            // from every query that uses these rules.
            return query.Where(pd => pd.DeleteDate == null && pd.PausedDate == null);
        }
    }
}
