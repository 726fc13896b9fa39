/*
 * Pairs an order id with its current OrderStatus.
 */
using Consumer.Providers.Application.Models;

namespace MeldaNia.Provider.Models.Sales
{
    public class OrderStatusResponse : Response
    {
        public string OrderId { get; set; }
        public OrderStatus Status { get; set; }
    }
}
