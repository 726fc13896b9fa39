/*
 * Links an order's app identifier and status to a courier identifier, all stored as strings.
 */
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Pedidos.DeliveryModels
{
    public class PedidoAppEntregadorModel
    {
        public string IdentificadorApp { get; set; }

        public string Status { get; set; }

        public string EntregadorId { get; set; }
    }
}
