/*
 * Lists view modes for merchant categories. None is 0, so it is the default.
 */
namespace MeldaNia.Provider.Models.Merchants
{
    public enum MerchantCategoriesViewMode
    {
        None = 0,
        Compact = 1,
        Detailed = 2
    }
}
