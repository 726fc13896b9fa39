/*
 * Lists order states with Description labels. It is a separate type from the polling OrderStatus
 * despite the shared name, so the two do not convert implicitly.
 */
using System.ComponentModel;

namespace MeldaNia.Provider.Models.Sales
{
    public enum OrderStatus
    {
        [Description("")]
        None = 0,

        [Description("Não efetuado")]
        NotPlaced = 1,

        [Description("Efetuado WhatsApp")]
        PlacedByWhatsApp = 2,

        [Description("Efetuado Site/App")]
        PlacedBySiteApp = 3,

        [Description("Confirmado")]
        Confirmed = 4,

        [Description("Produzido")]
        Prepared = 5,
        
        [Description("Despachado")]
        Dispatched = 6,

        [Description("Entregue")]
        Delivered = 7,

        /// <summary>
        /// Canceled and Expired come after Delivered numerically, so a test such as status &gt;=
        /// Confirmed also matches them.
        /// </summary>
        [Description("Cancelado")]
        Canceled = 8,
        
        [Description("Expirado")]
        Expired = 9
    }
}
