using System.ComponentModel;

namespace CALVONO.Common
{
    public enum EntregaTipos : short
    {
        /// <summary>
        /// Entrega no Endereco indicado
        /// </summary>
        [Description("Entregar no endereço")]
        DeliveryEntregarNoEndereco = 1,

        /// <summary>
        /// Retirada no local, na mesma loja
        /// </summary>
        [Description("Retirar no local")]
        RetirarNoLocal = 2,

        /// <summary>
        /// Ficara consumindo no local.
        /// </summary>
        [Description("Consumir no local")]
        ConsumirNoLocal = 3,

        // Other name the callers use for the same stored value.
        [Description("Entregar no endereço")]
        DELIVERY = DeliveryEntregarNoEndereco,
        /// <summary>
        /// Entrega, DELIVERY and Delivery all equal 1, so ToString on 1 may return any of them.
        /// Compare by number.
        /// </summary>
        [Description("Entregar no endereço")]
        Entrega = DeliveryEntregarNoEndereco,
        // Other names the order services use for the same stored values.
        [Description("Entregar no endereço")]
        Delivery = DeliveryEntregarNoEndereco,
        [Description("Retirar no local")]
        RetiradaRestaurante = RetirarNoLocal
    }
}
