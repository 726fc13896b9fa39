/*
 * Builds a GET request for a user's payment methods with both tokens, filtered by optional
 * provider, type, acquirer and brand that the caller sets.
 */
namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class UserPaymentMethodsRequest : Request
    {
        public string Provider { get; set; }
        public string Type { get; set; }
        public string Acquirer { get; set; }
        public string Brand { get; set; }
        /// <summary>
        /// Computed and read-only, so Enabled is true on every instance and cannot be changed.
        /// </summary>
        public bool Enabled => true;

        public UserPaymentMethodsRequest(string userToken, string appToken)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.GET;

            AddUserTokenHeaderAuthentication(userToken);
            AddAppTokenHeaderAuthentication(appToken);
        }
    }
}
