/*
 * Pairs a configuration key name with its string value, with no logic.
 */
namespace Consumer.PaymentHub.Provider.Models
{
    public class IntegrationProviderConfiguration
    {
        public string KeyName { get; set; }

        public string Value { get; set; }
    }
}
