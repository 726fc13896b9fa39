namespace DeliveryIntegration.Domain.Observability
{
    /// <summary>
    /// Canal de observabilidade que o Consumer entrega às integrações.
    /// </summary>
    public interface IObservability
    {
    }
}
