/*
 * Says how a merchant takes orders. Disabled is 0, so an unset value means ordering is off.
 */
using System.ComponentModel;

namespace MeldaNia.Provider.Models.Merchants
{
    public enum MerchantOrderingMethod
    {
        [Description("Desativado")]
        Disabled = 0,

        [Description("Consumer")]
        Consumer = 1,

        [Description("WhatsApp")]
        WhatsApp = 2
    }
}
