/*
 * Builds a JSON POST request that cancels the payment with the given id, and carries both the user
 * token and the app token as headers.
 */
namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class CancelPaymentRequest : Request
    {
        public string PaymentId { get; private set; }

        public CancelPaymentRequest(string paymentId, string userToken, string appToken)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;

            PaymentId = paymentId;

            AddUserTokenHeaderAuthentication(userToken);
            AddAppTokenHeaderAuthentication(appToken);
        }
    }
}
