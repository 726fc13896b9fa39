/*
 * Holds only a nullable closing time for an order's history.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class HistoricoPedidoModel
    {
        public DateTime? FechadoEm { get; set; }
    }
}
