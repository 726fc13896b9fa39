/*
 * Keeta settings; MerchantKeetaService sends AppId as the onboarding apiKey.
 */
namespace DeliveryIntegration.Service.Keeta
{
    public interface IKeetaServiceSettings
    {
        string AppId { get; }

        string BaseUrl { get; }
    }
}
