/*
 * Builds a JSON POST request that tokenizes a card, sent with both tokens. It carries the customer
 * name and a nested card model with number, holder, expiration date and brand.
 */
namespace Consumer.PaymentHub.Provider.Models.Requests
{
    public class TokenizeCardRequest : Request
    {
        public string CustomerName { get; set; }
        public TokenizeCardModel Card { get; set; }

        public TokenizeCardRequest(string customerName, TokenizeCardModel card, string userToken, string appToken)
        {
            ContentType = ContentType.Json;
            Method = RequestMethod.POST;

            CustomerName = customerName;
            Card = card;

            AddUserTokenHeaderAuthentication(userToken);
            AddAppTokenHeaderAuthentication(appToken);
        }

        /// <summary>
        /// The expiration date is kept as a string, so its format is up to the caller.
        /// </summary>
        public class TokenizeCardModel
        {
            public string Number { get; set; }
            public string Holder { get; set; }
            public string ExpirationDate { get; set; }
            public string Brand { get; set; }
        }
    }
}
