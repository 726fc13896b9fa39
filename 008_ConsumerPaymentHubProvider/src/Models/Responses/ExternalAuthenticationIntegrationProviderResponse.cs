/*
 * Adds no members, so it is a Response with only the inherited status and error fields.
 */
using System.Text.Json.Serialization;

namespace Consumer.PaymentHub.Provider.Models.Responses
{
    public class ExternalAuthenticationIntegrationProviderResponse : Response
    {

    }
}
