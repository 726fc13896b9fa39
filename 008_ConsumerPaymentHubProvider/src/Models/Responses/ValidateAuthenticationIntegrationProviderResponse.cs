/*
 * A Response whose IsValid flag, false by default, reports a validation outcome.
 */
using System.Text.Json.Serialization;

namespace Consumer.PaymentHub.Provider.Models.Responses
{
    public class ValidateAuthenticationIntegrationProviderResponse : Response
    {
        public bool IsValid { get; set; }
    }
}
