/*
 * Builds a GET request for a provider's commission balance with the app token only. The caller
 * sets the slug and the optional start and end dates; a null date leaves that bound unset.
 */
using System;
using System.Text.Json.Serialization;

namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class GetProviderCommissionsBalanceRequest : Request
    {
        [JsonIgnore]
        public string ProviderSlug { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }

        public GetProviderCommissionsBalanceRequest(string appToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            AddAppTokenHeaderAuthentication(appToken);
        }
    }
}
