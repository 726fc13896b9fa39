using DeliveryIntegration.Domain.Interfaces.Services;

namespace DeliveryIntegration.Domain.Interfaces
{
    /// <summary>
    /// Cria os serviços de dados do hub (configurações, pedidos integrados e entregas).
    /// </summary>
    public interface IDHDataFactory
    {
        IAppSettingsService CreateAppSettingsService();
        IIntegrationOrderDataService CreateIntegrationOrderDataService();
        IShippingOrderDataService CreateShippingOrderDataService();
    }
}
