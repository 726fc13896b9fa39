namespace DeliveryIntegration.Service.OpenDelivery.Models.Request
{
    /// <summary>
    /// Recipientes que acompanham o relato de problema da entrega.
    /// </summary>
    public class ContainersData
    {
    }
}
