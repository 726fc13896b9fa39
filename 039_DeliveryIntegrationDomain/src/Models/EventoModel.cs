using DeliveryIntegration.Domain.Enumerators;
using System;

namespace DeliveryIntegration.Domain.Models
{
    /// <summary>
    /// Um evento recebido de uma plataforma, depois de tratado: se foi processado, a situação a
    /// que levou o pedido e, na falha, a mensagem.
    /// </summary>
    public class EventoModel
    {
        public short ProviderId { get; set; }
        public string EventId { get; set; }
        public string ExternalOrderId { get; set; }
        public int? OrderIntegrationId { get; set; }
        public StatusOrderIntegration Type { get; set; }
        public bool Processed { get; set; }
        public string Message { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
