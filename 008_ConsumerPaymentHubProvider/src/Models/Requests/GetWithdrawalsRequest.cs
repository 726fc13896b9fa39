/*
 * Builds a GET request that lists withdrawals with the user token and app token. Its only own
 * property, the slug, is excluded from JSON and set by the caller.
 */
using System.Text.Json.Serialization;

namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class GetWithdrawalsRequest : Request
    {
        [JsonIgnore]
        public string ProviderSlug { get; set; }

        public GetWithdrawalsRequest(string userToken, string appToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            AddUserTokenHeaderAuthentication(userToken);
            AddAppTokenHeaderAuthentication(appToken);
        }
    }
}
