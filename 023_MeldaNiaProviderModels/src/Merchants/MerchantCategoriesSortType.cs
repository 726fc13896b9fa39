/*
 * Lists sort orders for categories. Random has no Description, while the other two carry
 * one-letter labels.
 */
using System.ComponentModel;

namespace MeldaNia.Provider.Models.Merchants
{
    public enum MerchantCategoriesSortType
    {
        Random = 0,

        [Description("A")]
        Alphabetical = 1,

        [Description("M")]
        Manual = 2
    }
}
