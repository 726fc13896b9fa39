/*
 * Builds a GET request for one user with the app token header. The user is looked up either by
 * internal id or by external id together with an app name.
 */
namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class GetUserRequest : Request
    {
        public int? Id { get; private set; }
        public int? ExternalId { get; private set; }
        public string App { get; private set; }

        public GetUserRequest(int userId, string appToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            Id = userId;

            AddAppTokenHeaderAuthentication(appToken);
        }

        /// <summary>
        /// Leaves Id null, so only ExternalId and App identify the user; the first constructor does
        /// the reverse.
        /// </summary>
        public GetUserRequest(int externalId, string app, string appToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            ExternalId = externalId;
            App = app;

            AddAppTokenHeaderAuthentication(appToken);
        }
    }
}
