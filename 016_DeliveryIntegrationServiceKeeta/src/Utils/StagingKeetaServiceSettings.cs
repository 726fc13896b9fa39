/*
 * Settings supplying the app id and the base URL that every order API path is appended to.
 */
namespace DeliveryIntegration.Service.Keeta.Utils;

public class StagingKeetaServiceSettings : IKeetaServiceSettings
{

    public string AppId { get; private set; } = "YOUR_APP_ID";
    public string BaseUrl { get; private set; } = "https://open.mykeeta.com/api/open/opendelivery";
}
