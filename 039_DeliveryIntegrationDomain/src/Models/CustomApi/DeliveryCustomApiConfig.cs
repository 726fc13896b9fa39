/*
 * Holds the custom delivery API's access token and the provider's short id and name passed to the
 * hub factory.
 */
namespace DeliveryIntegration.Domain.Models.CustomApi
{
    public class DeliveryCustomApiConfig
    {
        public string AccessToken { get; set; }
    }
}

namespace DeliveryIntegration.Domain.Models.CustomApi
{
    /// <summary>Provider de API própria (delivery personalizado).</summary>
    public class CustomApiProvider
    {
        public short Id { get; set; }
        public string Name { get; set; }
    }
}
