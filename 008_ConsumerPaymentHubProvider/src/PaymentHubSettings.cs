/*
 * Holds the base API address that services prefix to each resource path.
 */
namespace Consumer.PaymentHub.Provider
{
    public class PaymentHubSettings
    {
        public string ApiAddress { get; set; }
    }
}
