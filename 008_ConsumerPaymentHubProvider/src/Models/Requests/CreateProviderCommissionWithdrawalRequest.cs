/*
 * Builds a JSON POST request for a commission withdrawal of a whole number of cents with a
 * description, authenticated by the app token alone. ProviderSlug is excluded from JSON and left
 * for the caller to set.
 */
using System.Text.Json.Serialization;

namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class CreateProviderCommissionWithdrawalRequest : Request
    {
        [JsonIgnore]
        public string ProviderSlug { get; set; }
        public int AmountCents { get; set; }
        public string Description { get; set; }

        public CreateProviderCommissionWithdrawalRequest(int amountCents, string description, string appToken)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;

            AmountCents = amountCents;
            Description = description;

            AddAppTokenHeaderAuthentication(appToken);
        }
    }
}
