using System.ComponentModel.DataAnnotations;
using CALVONO.Common.Custom.Devs;
using RFW.Common;
using RFW.Common.CrossCutting.Exceptions;
using RFW.Common.ObjectViews;
using RFW.Common.ObjectViews.Attributes;

namespace Consumer.ServiceAbstractions.Services.Pedidos.DeliveryModels
{
    /// <summary>
    /// Status reported by a delivery-driver app for an order, all as raw strings.
    /// </summary>
    public class PedidoAppEntregadorModel
    {
        public string IdentificadorApp { get; set; }

        public string Status { get; set; }

        public string EntregadorId { get; set; }
    }
}
