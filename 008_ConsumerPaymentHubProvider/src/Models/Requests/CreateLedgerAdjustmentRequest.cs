/*
 * Builds a JSON POST request that records a ledger adjustment of a whole number of cents, with a
 * type and a description, sent with both tokens.
 */
using System.Text.Json.Serialization;

namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class CreateLedgerAdjustmentRequest : Request
    {
        /// <summary>
        /// Left out of System.Text.Json output and not set by the constructor, so it stays null
        /// unless the caller assigns it.
        /// </summary>
        [JsonIgnore]
        public string ProviderSlug { get; set; }
        public int AmountCents { get; set; }
        public LedgerAdjustmentType AdjustmentType { get; set; }
        public string Description { get; set; }

        public CreateLedgerAdjustmentRequest(int amountCents, LedgerAdjustmentType adjustmentType, string description, string userToken, string appToken)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;

            AmountCents = amountCents;
            AdjustmentType = adjustmentType;
            Description = description;

            AddUserTokenHeaderAuthentication(userToken);
            AddAppTokenHeaderAuthentication(appToken);
        }
    }
}
