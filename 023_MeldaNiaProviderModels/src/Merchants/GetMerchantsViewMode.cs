
/*
 * Chooses between summary and detailed merchant listings. Summary is 0, so it is the default.
 */
namespace MeldaNia.Provider.Models.Merchants
{
    public enum GetMerchantsViewMode
    {
        Summary = 0,
        Detailed = 1
    }
}
