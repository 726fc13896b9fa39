/*
 * Builds a JSON POST request carrying a company's and a user's details. Only the app token
 * authenticates it, since no user token is taken.
 */
using System.Text.Json.Serialization;

namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class CreateAffiliateRequest : Request
    {
        /// <summary>
        /// Kept out of System.Text.Json output, unlike the company and user fields that follow.
        /// </summary>
        [JsonIgnore]
        public string ProviderName { get; set; }
        public string CompanyName { get; set; }
        public string CompanyWebsite { get; set; }
        public string CompanyTaxID { get; set; }
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }
        public string UserEmail { get; set; }
        public string UserPhone { get; set; }
        public string UserTaxID { get; set; }

        public CreateAffiliateRequest(string providerName, string appToken)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;

            ProviderName = providerName;

            AddAppTokenHeaderAuthentication(appToken);
        }
    }
}
