/*
 * Builds a GET request for a withdrawal balance with both tokens. The caller sets the slug and the
 * optional date range, and ProviderSlug is excluded from System.Text.Json output.
 */
using System;
using System.Text.Json.Serialization;

namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class GetWithdrawalBalanceRequest : Request
    {
        [JsonIgnore]
        public string ProviderSlug { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }

        public GetWithdrawalBalanceRequest(string userToken, string appToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            AddUserTokenHeaderAuthentication(userToken);
            AddAppTokenHeaderAuthentication(appToken);
        }
    }
}
