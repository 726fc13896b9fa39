/*
 * Builds a JSON POST request with both token headers. The caller sets UserId and ProviderName
 * afterwards; until then they hold 0 and null.
 */
using System.Text.Json.Serialization;

namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class CheckUserCredentialsRequest : Request
    {
        public int UserId { get; set; }
        public string ProviderName { get; set; }

        public CheckUserCredentialsRequest(string userToken, string appToken)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;

            AddUserTokenHeaderAuthentication(userToken);
            AddAppTokenHeaderAuthentication(appToken);
        }
    }
}
