/*
 * Token response: access token, its type and expires_in, kept as a double.
 */
namespace DeliveryIntegration.Service.OpenDelivery.Models.Response
{
    public class AuthResponse : ResponseBase
    {
        public string access_token { get; set; }
        public string token_type { get; set; }
        public double expires_in { get; set; }
    }
}
