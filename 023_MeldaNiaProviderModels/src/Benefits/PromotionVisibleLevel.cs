/*
 * Says where a promotion is shown. Both is 0, so it is the default.
 */
namespace MeldaNia.Provider.Models.Benefits
{
    public enum PromotionVisibleLevel
    {
        Both = 0,
        Online = 1,
        Offline = 2,
    }
}
