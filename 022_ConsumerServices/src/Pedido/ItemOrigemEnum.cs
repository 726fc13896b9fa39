namespace Consumer.Services.Pedido
{
    /// <summary>
    /// Channel an order item came from (the item's CODIGOPEDIDOORIGEM, same codes as
    /// CALVONO.Common.PedidoOrigens); each channel sees only the promotions flagged for it.
    /// </summary>
    public enum ItemOrigemEnum : short
    {
        Desktop = 1,
        ComandaMobile = 2,
        CardapioDigital = 3,
        MeldaNia = 5,
        MeldaNiaDelivery = 6,
        Totem = 8
    }
}
