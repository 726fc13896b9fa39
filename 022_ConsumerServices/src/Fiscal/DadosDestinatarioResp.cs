using Consumer.Services.Fiscal.Info.Modelos;
using MelvoLix.Commom.NFeNFCe;

namespace Consumer.Services.Fiscal
{
    public class DadosDestinatarioResp
    {
        public NFeInfoDestinatario Destinatario { get; set; }
        /// <summary>
        /// The presence indicator defaults to in-person when the caller does not set it.
        /// </summary>
        public IndicadoresPresenca Indicador { get; set; } = IndicadoresPresenca.Operacao_Presencial;
    }
}
