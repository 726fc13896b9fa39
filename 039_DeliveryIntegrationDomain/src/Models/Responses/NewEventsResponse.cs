using System;

namespace DeliveryIntegration.Domain.Models.Responses
{
    /// <summary>
    /// Evento novo lido de uma plataforma ou do hub. Os nomes são os do JSON recebido.
    /// </summary>
    public class NewEventsResponse
    {
        public string id { get; set; }
        public string code { get; set; }
        public string fullCode { get; set; }
        public string orderId { get; set; }
        public string merchantId { get; set; }
        public string sourceID { get; set; }
        public DateTime createdAt { get; set; }
    }
}
