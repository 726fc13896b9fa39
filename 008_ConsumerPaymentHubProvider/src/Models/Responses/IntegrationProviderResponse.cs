/*
 * Integration provider returned by the PaymentHub: its id, name and list of keys.
 */
using System.Collections.Generic;

namespace Consumer.PaymentHub.Provider.Models.Responses
{
    public class IntegrationProviderResponse : Response
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<IntegrationProviderKey> Keys { get; set; }
    }
}
