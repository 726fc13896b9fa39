/*
 * Builds a GET request for the withdrawal tied to one transfer request id, sent with both the user
 * token and the app token.
 */
using System.Text.Json.Serialization;

namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class GetWithdrawalByTransferRequest : Request
    {
        /// <summary>
        /// Excluded from JSON output and never set by the constructor.
        /// </summary>
        [JsonIgnore]
        public string ProviderSlug { get; set; }
        public string TransferRequestId { get; set; }

        public GetWithdrawalByTransferRequest(string transferRequestId, string userToken, string appToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            TransferRequestId = transferRequestId;

            AddUserTokenHeaderAuthentication(userToken);
            AddAppTokenHeaderAuthentication(appToken);
        }
    }
}
