/*
 * Lists the kinds of loyalty campaign. Each member has a fixed number and a Description label that
 * is separate from its name. An unset value is Cashback.
 */
using System.ComponentModel;

namespace MeldaNia.Provider.Models.Benefits
{
    public enum LoyaltyCampaignType
    {
        [Description("Cashback")]
        Cashback = 0,

        [Description("Pontos")]
        Score = 1,

        [Description("Carimbos")]
        Stamps = 2,

        [Description("Ambos")]
        Both = 3
    }
}
