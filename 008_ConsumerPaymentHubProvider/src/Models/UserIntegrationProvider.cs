/*
 * A user's link to a provider: its id, name, enabled flag, and configuration values keyed by
 * string name.
 */
using System.Collections.Generic;

namespace Consumer.PaymentHub.Provider.Models
{
    public class UserIntegrationProvider
    {
        public int ProviderId { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public IDictionary<string, string> Configurations { get; set; }
    }
}
