/*
 * Pairs recipient data with a presence indicator that defaults to OperacaoPresencial when left
 * unset.
 */
using Consumer.Services.Fiscal.Info.Modelos;
using MelvoLix.Commom.NFeNFCe;
using Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels;

namespace Consumer.Services.Fiscal
{
    public class DadosDestinatarioResp
    {
        public NFeInfoDestinatario Destinatario { get; set; }
        public IndicadoresPresenca Indicador { get; set; } = IndicadoresPresenca.OperacaoPresencial;
    }
}
