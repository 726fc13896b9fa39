namespace DeliveryIntegration.Domain.Models.Reviews
{
    /// <summary>
    /// One page of customer reviews of a store (no member is read yet).
    /// </summary>
    public class AvaliacoesModel
    {
    }
}
