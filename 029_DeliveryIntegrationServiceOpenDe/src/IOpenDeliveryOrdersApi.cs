namespace DeliveryIntegration.Service.OpenDelivery
{
    /// <summary>
    /// Chamadas de pedidos do padrão Open Delivery feitas a uma plataforma; cada plataforma declara
    /// as suas na interface que estende esta.
    /// </summary>
    public interface IOpenDeliveryOrdersApi
    {
    }
}
