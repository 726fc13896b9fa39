namespace DeliveryIntegration.Domain.Models
{
    /// <summary>
    /// Status of the store on a platform, as the platform reports it (no member is read yet).
    /// </summary>
    public class LojaStatusModel
    {
    }
}
