using System.Collections.Generic;

namespace DeliveryIntegration.Service.OpenDelivery.Models.Orders
{
    /// <summary>
    /// Corpo de uma ação sobre o pedido (pedido de cancelamento): código e motivo, modo e os itens
    /// em falta ou inválidos.
    /// </summary>
    public class OrderActionRequest
    {
        public string Code { get; set; }
        public string Reason { get; set; }
        public string Mode { get; set; }
        public List<string> OutOfStockItems { get; set; }
        public List<string> InvalidItems { get; set; }
    }
}
