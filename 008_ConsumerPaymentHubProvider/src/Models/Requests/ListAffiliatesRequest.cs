/*
 * Builds a GET request that lists a provider's affiliates with the app token header. The provider
 * name is excluded from System.Text.Json output.
 */
using System.Text.Json.Serialization;

namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class ListAffiliatesRequest : Request
    {
        [JsonIgnore]
        public string ProviderName { get; set; }

        public ListAffiliatesRequest(string providerName, string appToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            ProviderName = providerName;

            AddAppTokenHeaderAuthentication(appToken);
        }
    }
}
