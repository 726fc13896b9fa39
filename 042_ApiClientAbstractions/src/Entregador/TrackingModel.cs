using System;

namespace ApiClient.Abstractions.Entregador
{
    /// <summary>Última posição conhecida de um entregador.</summary>
    public class TrackingModel
    {
        /// <summary>Identificador do entregador no aplicativo (ENTREGADOR.IDENTIFICADORAPP).</summary>
        public string DeliverymanId { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        /// <summary>Quando a posição foi registrada; null quando a API não informa.</summary>
        public DateTime? LastUpdate { get; set; }
    }
}
