/*
 * Builds a GET request for one withdrawal by numeric id with both tokens. ProviderSlug is kept out
 * of JSON output and left for the caller to assign.
 */
using System.Text.Json.Serialization;

namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class GetWithdrawalRequest : Request
    {
        [JsonIgnore]
        public string ProviderSlug { get; set; }
        public int Id { get; set; }

        public GetWithdrawalRequest(int id, string userToken, string appToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            Id = id;

            AddUserTokenHeaderAuthentication(userToken);
            AddAppTokenHeaderAuthentication(appToken);
        }
    }
}
