namespace DeliveryIntegration.Domain.Enumerators
{
    /// <summary>
    /// Origem dos eventos lidos; o valor é o mesmo id de provider das configurações.
    /// </summary>
    public enum EventSource : short
    {
        OpenDelivery = OrderOriginProvider.OpenDelivery,
        Keeta = OrderOriginProvider.Keeta,
    }
}
