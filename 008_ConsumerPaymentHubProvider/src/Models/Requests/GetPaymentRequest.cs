/*
 * Builds a GET request for one payment by id with both tokens. PaymentMethodResource is optional
 * and stays null unless the caller assigns it.
 */
namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class GetPaymentRequest : Request
    {
        public string Id { get; private set; }

        public string PaymentMethodResource { get; set; }

        public GetPaymentRequest(string paymentId, string userToken, string appToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            Id = paymentId;

            AddUserTokenHeaderAuthentication(userToken);
            AddAppTokenHeaderAuthentication(appToken);
        }
    }
}
