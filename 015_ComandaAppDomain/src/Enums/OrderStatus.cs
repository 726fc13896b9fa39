namespace ComandaApp.Domain.Enums;

/// <summary>
/// Stored in Order.OrderStatus; 0 is an open order.
/// </summary>
public enum OrderStatus : short
{
    Cerrada = 1,
    Eliminado = 2
}
