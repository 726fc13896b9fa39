/*
 * Online order origins: MeldaNia, DeliveryHub or iFood. MeldaNia is the default zero value.
 */
namespace Consumer.Services.PedidoOnline
{
    public enum OrigemPedidoOnline
    {
        MeldaNia,
        DeliveryHub,
        iFood,
    }
}
