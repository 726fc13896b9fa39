using DeliveryIntegration.Domain.Interfaces.Services;
using DeliveryIntegration.Domain.Interfaces.Services.IntegrationOrder;
using DeliveryIntegration.Domain.Models.CustomApi;
using DeliveryIntegration.Service.Ifood.Interfaces;

namespace DeliveryIntegration.Service
{
    /// <summary>
    /// Builds the services of the delivery-integration hub for one set of consumer settings;
    /// CustomApiProvider is the partner API the factory was made for (null when there is none).
    /// It also builds the hub's data services (IDHDataFactory), which DeliveryHubService and
    /// BlocoDH read through.
    /// </summary>
    public interface IDHServiceFactory : DeliveryIntegration.Domain.Interfaces.IDHDataFactory
    {
        CustomApiProvider CustomApiProvider { get; }
        IIntegrationOrderService CreateIntegrationOrderService();
        IShippingOrderService CreateShippingOrderService();
        IIfoodService CreateIfoodService();
        IIntegrationMerchantService CreateIntegrationMerchantService();
        IIntegrationReviewsService CreateIntegrationReviewsService();
        IIntegrationProviderService CreateIntegrationProviderService();
        IIntegrationHandshakeService CreateIntegrationHandshakeService();
    }
}
