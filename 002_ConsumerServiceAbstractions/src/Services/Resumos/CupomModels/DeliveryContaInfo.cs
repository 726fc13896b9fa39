using System;
using CALVONO.Common;

namespace Consumer.ServiceAbstractions.Services.Resumos.CupomModels
{
    /// <summary>
    /// Delivery block of the bill receipt: who receives, where, when, by whom and the courier app's QR.
    /// </summary>
    public class DeliveryContaInfo
    {
        public string NomeCliente { get; set; }
        public string FonePrincipal { get; set; }
        public string FoneCelular { get; set; }

        public EntregaTipos TipoEntregaEnum { get; set; }
        public string TipoEntregaDescricao { get; set; }
        public EnderecoContaInfo Endereco { get; set; } = new EnderecoContaInfo();
        public string Observacao { get; set; }
        public DateTime? EntregaPrevistaEm { get; set; }

        public string NomeEntregador { get; set; }
        public int? InfoGrupoCodigo { get; set; }
        public int? InfoGrupoSequencia { get; set; }
        public int? InfoGrupoQuantidade { get; set; }

        /// <summary>Content of the courier app's QR code; null when the order is not sent to it.</summary>
        public string AppEntregadorTextQR { get; set; }
        public string AppEntregadorNumeroPedido { get; set; }
    }
}
