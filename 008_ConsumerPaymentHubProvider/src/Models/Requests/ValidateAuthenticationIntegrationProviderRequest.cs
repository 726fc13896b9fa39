/*
 * Builds a JSON POST request carrying a provider name and a dictionary of credentials to validate,
 * sent with the app token only.
 */
using System.Collections.Generic;

namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class ValidateAuthenticationIntegrationProviderRequest : Request
    {
        public string ProviderName { get; set; }
        public IDictionary<string, string> Credentials { get; set; }

        public ValidateAuthenticationIntegrationProviderRequest(string appToken)
        {
            AddAppTokenHeaderAuthentication(appToken);

            ContentType = ContentType.Json;
            Method = RequestMethod.POST;
        }
    }
}
