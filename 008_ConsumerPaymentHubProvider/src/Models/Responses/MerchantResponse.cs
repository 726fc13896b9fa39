/*
 * Merchant returned by the PaymentHub, with its id, name and document.
 */
namespace Consumer.PaymentHub.Provider.Models.Responses
{
    public class MerchantResponse : Response
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Document { get; set; }
    }
}
