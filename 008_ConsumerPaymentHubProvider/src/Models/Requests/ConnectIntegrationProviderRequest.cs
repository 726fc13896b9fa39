/*
 * Builds a JSON POST request naming one provider, with the user token and app token as headers.
 * The provider name can only be set through the constructor.
 */
namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class ConnectIntegrationProviderRequest : Request
    {
        public string ProviderName { get; private set; }

        public ConnectIntegrationProviderRequest(string providerName, string userToken, string appToken)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;

            ProviderName = providerName;

            AddUserTokenHeaderAuthentication(userToken);
            AddAppTokenHeaderAuthentication(appToken);
        }
    }
}
