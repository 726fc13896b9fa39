/*
 * Builds a JSON POST request that adjusts a provider's commission by a whole number of cents, with
 * an adjustment type and a description. It takes the app token only, with no user token.
 */
using System.Text.Json.Serialization;

namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class CreateProviderCommissionAdjustmentRequest : Request
    {
        /// <summary>
        /// Kept out of the JSON output and not set by the constructor, so the caller must assign
        /// it.
        /// </summary>
        [JsonIgnore]
        public string ProviderSlug { get; set; }
        public int AmountCents { get; set; }
        public LedgerAdjustmentType AdjustmentType { get; set; }
        public string Description { get; set; }

        public CreateProviderCommissionAdjustmentRequest(int amountCents, LedgerAdjustmentType adjustmentType, string description, string appToken)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;

            AmountCents = amountCents;
            AdjustmentType = adjustmentType;
            Description = description;

            AddAppTokenHeaderAuthentication(appToken);
        }
    }
}
