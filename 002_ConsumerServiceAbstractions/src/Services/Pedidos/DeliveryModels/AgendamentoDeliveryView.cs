using System;
using CALVONO.Common.Custom.Devs;
using RFW.Common;
using RFW.Common.ObjectViews;
using RFW.Common.ObjectViews.Attributes;

namespace Consumer.ServiceAbstractions.Services.Pedidos.DeliveryModels
{
    /// <summary>
    /// Scheduled delivery row; DataFechamento stays null while the order is open.
    /// </summary>
    public class AgendamentoDeliveryView
    {
        public int CodigoPedido { get; set; }

        public string NomeCliente { get; set; }

        public DateTime? DataFechamento { get; set; }

        public DateTime DataAgendamento { get; set; } 
    }
}
