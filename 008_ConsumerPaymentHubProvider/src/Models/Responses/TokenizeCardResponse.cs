namespace Consumer.PaymentHub.Provider.Models.Responses
{
    /// <summary>
    /// Cartão tokenizado pelo provider.
    /// </summary>
    public class TokenizeCardResponse : Response
    {
        public string Token { get; set; }
        public string Brand { get; set; }
    }
}
