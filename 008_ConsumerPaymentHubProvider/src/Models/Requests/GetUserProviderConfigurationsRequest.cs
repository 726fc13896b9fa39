/*
 * Builds a GET request for a user's provider configurations with the app token header. The user is
 * identified either by internal id or by external id plus app.
 */
namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class GetUserProviderConfigurationsRequest : Request
    {
        /// <summary>
        /// Nullable, so the identifier the chosen constructor does not set stays null rather than
        /// 0.
        /// </summary>
        public int? Id { get; private set; }
        public int? ExternalId { get; private set; }
        public string App { get; private set; }
        public string ProviderName { get; private set; }

        /// <summary>
        /// Chains to the app-token constructor first, so content type, method and header are in
        /// place before the id and provider name are set.
        /// </summary>
        public GetUserProviderConfigurationsRequest(int id, string providerName, string appToken) : this(appToken)
        {
            Id = id;
            ProviderName = providerName;
        }

        public GetUserProviderConfigurationsRequest(int externalId, string app, string providerName, string appToken) : this(appToken)
        {
            ExternalId = externalId;
            App = app;
            ProviderName = providerName;
        }

        public GetUserProviderConfigurationsRequest(string appToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            AddAppTokenHeaderAuthentication(appToken);
        }
    }
}
