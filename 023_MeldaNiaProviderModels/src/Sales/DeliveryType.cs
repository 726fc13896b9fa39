/*
 * Says how an order reaches the customer, each member with a Description label. None is 0, so an
 * unset value is None.
 */
using System.ComponentModel;

namespace MeldaNia.Provider.Models.Sales
{
    public enum DeliveryType
    {
        [Description("")]
        None = 0,

        [Description("Entregar no endereço")]
        Delivery = 1,

        [Description("Retirar no estabelecimento")]
        Pickup = 2,

        [Description("Consumir no estabelecimento")]
        DineIn = 3
    }
}
