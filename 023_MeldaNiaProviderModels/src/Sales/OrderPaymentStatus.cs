/*
 * Lists payment states for an order, each with a Description label. The numbers are explicit, so
 * keep them stable wherever they are stored. An unset value is Pending.
 */
using System.ComponentModel;

namespace MeldaNia.Provider.Models.Sales
{
    public enum OrderPaymentStatus
    {
        [Description("Pendente")]
        Pending = 0,

        [Description("Confirmado")]
        Confirmed = 1,

        [Description("Cancelado")]
        Canceled = 2,

        [Description("Estornado")]
        Refunded = 3,

        [Description("Reconciliação Manual")]
        ManualReconciliation = 4,

        [Description("Falhou")]
        Failed = 5,

        [Description("Expirado")]
        Expired = 6
    }
}
