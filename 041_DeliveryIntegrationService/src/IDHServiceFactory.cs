using DeliveryIntegration.Domain.Models.CustomApi;

namespace DeliveryIntegration.Service
{
    /// <summary>
    /// Builds the services of the delivery-integration hub for one set of consumer settings;
    /// CustomApiProvider is the partner API the factory was made for (null when there is none).
    /// </summary>
    public interface IDHServiceFactory
    {
        CustomApiProvider CustomApiProvider { get; }
    }
}
