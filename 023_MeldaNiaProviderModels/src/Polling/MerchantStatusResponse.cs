/*
 * Tells whether the given merchant is open and carries a free-text message next to the flag.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Polling
{
    public class MerchantStatusResponse : Response
    {
        public string MerchantId { get; set; }
        public bool IsOpen { get; set; }
        public string Message { get; set; }
    }
}
