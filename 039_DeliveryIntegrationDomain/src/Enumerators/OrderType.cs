namespace DeliveryIntegration.Domain.Enumerators
{
    /// <summary>
    /// Tipo do pedido recebido. Os nomes repetidos são grafias usadas pelos chamadores.
    /// </summary>
    public enum OrderType
    {
        DELIVERY = 0,
        Delivery = DELIVERY,
        TAKEOUT = 1,
        INDOOR = 2,
        DINE_IN = 3,
    }
}
