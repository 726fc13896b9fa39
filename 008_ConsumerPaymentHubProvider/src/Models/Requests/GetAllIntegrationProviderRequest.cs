/*
 * Builds a GET request that lists providers with the app token header, optionally narrowed by a
 * Name the caller sets.
 */
namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class GetAllIntegrationProviderRequest : Request
    {
        public string Name { get; set; }

        public GetAllIntegrationProviderRequest(string appToken)
        {
            AddAppTokenHeaderAuthentication(appToken);

            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;
        }
    }
}
