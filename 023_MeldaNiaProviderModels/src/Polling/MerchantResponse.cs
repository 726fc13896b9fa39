/*
 * Minimal merchant identity for polling: a string id, a name and a document.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Polling
{
    public class MerchantResponse : Response
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Document { get; set; }
    }
}
