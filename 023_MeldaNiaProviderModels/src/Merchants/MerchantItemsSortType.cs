/*
 * Lists item sort orders, matching the category sort enum in numbers and labels, with Random
 * unlabeled.
 */
using System.ComponentModel;

namespace MeldaNia.Provider.Models.Merchants
{
    public enum MerchantItemsSortType
    {
        Random = 0,

        [Description("A")]
        Alphabetical = 1,

        [Description("M")]
        Manual = 2
    }
}
