/*
 * Builds a JSON POST request keyed by a card number and sent with the app token only. CustomerId
 * and IpAddress are optional and stay null unless assigned.
 */
namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class DisablePaymentBlocksRequest : Request
    {
        public string CardNumber { get; set; }
        public string CustomerId { get; set; }
        public string IpAddress { get; set; }

        public DisablePaymentBlocksRequest(string cardNumber, string appToken)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;

            CardNumber = cardNumber;

            AddAppTokenHeaderAuthentication(appToken);
        }
    }
}
