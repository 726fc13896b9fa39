/*
 * Holds the Didi integration's auth token, carried in AppSettingsModel.DidiConfig.
 */
namespace DeliveryIntegration.Domain.Models.Didi
{
    public class DidiConfig
    {
        public string AuthToken { get; set; }
    }
}
