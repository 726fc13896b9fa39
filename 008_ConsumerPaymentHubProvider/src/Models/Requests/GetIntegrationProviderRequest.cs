/*
 * Builds a GET request for one provider by id with the app token header. The id can only be set
 * through the constructor.
 */
namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class GetIntegrationProviderRequest : Request
    {
        public string Id { get; private set; }

        public GetIntegrationProviderRequest(string id, string appToken)
        {
            Id = id;

            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            AddAppTokenHeaderAuthentication(appToken);
        }
    }
}
