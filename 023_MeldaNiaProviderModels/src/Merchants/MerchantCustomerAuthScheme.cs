/*
 * Lists customer authentication schemes, each with a Description label. Default is 0, so an unset
 * value is Default.
 */
using System.ComponentModel;

namespace MeldaNia.Provider.Models.Merchants
{
    public enum MerchantCustomerAuthScheme
    {
        [Description("Padrao")]
        Default = 0,

        [Description("Completo")]
        Full = 1,

        [Description("Convidado")]
        Guest = 2
    }
}
