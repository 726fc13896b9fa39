/*
 * Tracks an order's delivery progress: the start time, optional step times, the current status
 * text and the delivery type. Only IniciadoEm is non-nullable; each later step time stays null
 * until set.
 */
using System;
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels
{
    public class StatusDeliveryModel
    {
        public DateTime? EntregueEm { get; set; }
        public DateTime IniciadoEm { get; set; }
        public DateTime? PreparoIniciadoEm { get; set; }
        public DateTime? ProntoParaRetiradaEm { get; set; }
        public DateTime? SaiuEntregaEm { get; set; }
        public string StatusAtual { get; set; }
        public EntregaTipos TipoEntrega { get; set; }
    }
}
