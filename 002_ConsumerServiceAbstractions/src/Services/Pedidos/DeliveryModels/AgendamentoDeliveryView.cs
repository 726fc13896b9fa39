/*
 * Scheduled delivery row: order code, customer name, scheduled time and an optional closing time.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Pedidos.DeliveryModels
{
    public class AgendamentoDeliveryView
    {
        public int CodigoPedido { get; set; }

        public string NomeCliente { get; set; }

        public DateTime? DataFechamento { get; set; }

        public DateTime DataAgendamento { get; set; } 
    }
}
