/*
 * Builds a JSON POST request that refreshes a withdrawal's status with both tokens. The caller
 * sets WithdrawalId and the JSON-excluded ProviderSlug after construction.
 */
using System.Text.Json.Serialization;

namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class RefreshWithdrawalStatusRequest : Request
    {
        [JsonIgnore]
        public string ProviderSlug { get; set; }
        public int WithdrawalId { get; set; }

        public RefreshWithdrawalStatusRequest(string userToken, string appToken)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;

            AddUserTokenHeaderAuthentication(userToken);
            AddAppTokenHeaderAuthentication(appToken);
        }
    }
}
