/*
 * Minimal order view for polling: the order id, its merchant's id and the current OrderStatus.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Polling
{
    public class OrderResponse : Response
    {
        public string Id { get; set; }
        public string MerchantId { get; set; }
        public OrderStatus Status { get; set; }
    }
}
