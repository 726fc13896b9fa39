/*
 * Builds a JSON POST request for a withdrawal of the given payment method type, sent with both
 * tokens.
 */
using System.Text.Json.Serialization;

namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class CreateWithdrawalRequest : Request
    {
        [JsonIgnore]
        public string ProviderSlug { get; set; }
        public string PaymentMethodType { get; set; }
        /// <summary>
        /// Nullable and not set by the constructor, so a withdrawal request can be built with no
        /// amount at all.
        /// </summary>
        public int? AmountCents { get; set; }

        public CreateWithdrawalRequest(string paymentMethodType, string userToken, string appToken)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;

            PaymentMethodType = paymentMethodType;

            AddUserTokenHeaderAuthentication(userToken);
            AddAppTokenHeaderAuthentication(appToken);
        }
    }
}
