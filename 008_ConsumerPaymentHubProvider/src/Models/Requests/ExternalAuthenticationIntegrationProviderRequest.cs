/*
 * Builds a JSON POST request with the app token header. The caller sets the provider name, payment
 * method id and user id after construction.
 */
namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class ExternalAuthenticationIntegrationProviderRequest : Request
    {
        public string ProviderName { get; set; }
        public int PaymentMethodId { get; set; }
        public int UserId { get; set; }

        public ExternalAuthenticationIntegrationProviderRequest(string appToken)
        {
            AddAppTokenHeaderAuthentication(appToken);

            ContentType = ContentType.Json;
            Method = RequestMethod.POST;
        }
    }
}
