/*
 * Builds a GET request for one affiliate, found by provider name and tax id, with the app token
 * header.
 */
using System.Text.Json.Serialization;

namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class GetAffiliateRequest : Request
    {
        /// <summary>
        /// Both properties are excluded from System.Text.Json serialization, so neither is written
        /// into a JSON body.
        /// </summary>
        [JsonIgnore]
        public string ProviderName { get; set; }
        [JsonIgnore]
        public string TaxID { get; set; }

        public GetAffiliateRequest(string providerName, string taxId, string appToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            ProviderName = providerName;
            TaxID = taxId;

            AddAppTokenHeaderAuthentication(appToken);
        }
    }
}
