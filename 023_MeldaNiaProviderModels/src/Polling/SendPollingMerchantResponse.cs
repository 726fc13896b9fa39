using Consumer.Providers.Application.Models;
using System.Collections.Generic;

namespace MeldaNia.Provider.Models.Polling
{
    /// <summary>
    /// Pacote de pedidos; PollingPackageId é o que se confirma no ack.
    /// </summary>
    public class SendPollingMerchantResponse : Response
    {
        public string PollingPackageId { get; set; }
        public IList<PollingOrder> Orders { get; set; }
    }

    public class PollingOrder
    {
        public string Id { get; set; }
        public PollingOrderStatus Status { get; set; }
    }
}
