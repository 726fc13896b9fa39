/*
 * Builds a JSON POST request for a payment's status from its id and both tokens. The constructor
 * does not set PaymentMethodResource, so it stays null unless the caller assigns it.
 */
namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class CheckPaymentStatusRequest : Request
    {
        public string PaymentId { get; private set; }
        public string PaymentMethodResource { get; set; }

        public CheckPaymentStatusRequest(string paymentId, string userToken, string appToken)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;

            PaymentId = paymentId;

            AddUserTokenHeaderAuthentication(userToken);
            AddAppTokenHeaderAuthentication(appToken);
        }
    }
}
