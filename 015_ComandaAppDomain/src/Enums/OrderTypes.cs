namespace ComandaApp.Domain.Enums;

/// <summary>
/// Negative values are counter kinds; 0 is delivery, so an unset value reads as Delivery.
/// </summary>
public enum OrderTypes
{
    /// <summary>
    /// Pedido feito no caixa.
    /// </summary>
    Cashier = -2,

    /// <summary>
    /// Pedido de balcão, que não é registrado como mesa ou comanda.
    /// </summary>
    Desk = -1,

    /// <summary>
    /// Pedido de delivery.
    /// </summary>
    Delivery = 0,

    /// <summary>
    /// Pedido feito com mesa e comanda.
    /// </summary>
    TableAndCommands = 1
}
