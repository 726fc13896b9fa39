/*
 * Empty reply type for the ack: only the base Response members apply.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Polling
{
    public class SendPollingAckMerchantResponse : Response
    {
    }
}
