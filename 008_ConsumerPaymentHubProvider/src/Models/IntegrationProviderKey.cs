/*
 * Carries a key's name and description as plain settable strings.
 */
namespace Consumer.PaymentHub.Provider.Models
{
    public class IntegrationProviderKey
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
