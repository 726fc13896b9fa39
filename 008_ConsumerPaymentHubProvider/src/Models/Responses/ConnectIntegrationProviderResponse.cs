/*
 * A Response carrying a Url string and a Method string, both null until set.
 */
using System.Text.Json.Serialization;

namespace Consumer.PaymentHub.Provider.Models.Responses
{
    public class ConnectIntegrationProviderResponse : Response
    {
        public string Url { get; set; }
        public string Method { get; set; }
    }
}
