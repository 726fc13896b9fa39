/*
 * Builds a GET request for one payment method by numeric id, sent with both the user token and the
 * app token as headers.
 */
namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class GetPaymentMethodRequest : Request
    {
        public int PaymentMethodId { get; set; }


        public GetPaymentMethodRequest(int paymentMethodId, string userToken, string appToken)
        {
            ContentType = ContentType.FormUrlEncoded;
            Method = RequestMethod.GET;

            PaymentMethodId = paymentMethodId;

            AddUserTokenHeaderAuthentication(userToken);
            AddAppTokenHeaderAuthentication(appToken);
        }
    }
}
