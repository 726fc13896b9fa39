namespace ComandaApp.Domain.Enums;

/// <summary>
/// Stored in DigitalMenuOrder.Status; set to Finalizado when the order is closed.
/// </summary>
public enum DigitalMenuOrderStatus : short
{
    Finalizado = 1
}
