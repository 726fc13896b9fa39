/*
 * Result of dispatching a route: whether the caller must confirm, which orders were not ready and
 * their status, and the ids of the orders dispatched. Both lists start empty rather than null.
 */
using Consumer.Services.SmartDeliveryV2.Models;
using System.Collections.Generic;

namespace Consumer.Services.SmartDeliveryV2.Models
{
    public sealed class SdDespachoRotaResponse
    {
        public bool requiresConfirmation { get; set; }
        public List<SdPedidoNaoProntoResponse> notReadyOrders { get; set; } = new List<SdPedidoNaoProntoResponse>();
        public List<int> dispatchedOrders { get; set; } = new List<int>();
    }

    public sealed class SdPedidoNaoProntoResponse
    {
        public int orderId { get; set; }
        public string orderStatus { get; set; }
    }

}
