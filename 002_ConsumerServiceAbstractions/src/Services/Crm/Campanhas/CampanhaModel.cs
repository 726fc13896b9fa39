/*
 * Display form of CampanhaDto with the same codes, texts and dates but no StringLength limits. It
 * adds NomeCanalEnvio, NomeTipoCampanha, NomeSegmento and NomeStatusCampanha text beside their
 * codes.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Crm.Campanhas
{
    public class CampanhaModel
    {
        public int Codigo { get; set; }
        public short CodigoTipoCampanha { get; set; }
        public short CodigoCanalEnvio { get; set; }
        public short CodigoStatusCampanha { get; set; }
        public short? CodigoSegmento { get; set; }
        public short? CodigoAgenda { get; set; }
        public string Nome { get; set; }
        public string NomeTemplate { get; set; }
        public string ParametrosTemplate { get; set; }
        public string Mensagem { get; set; }
        public DateTime? InicioEm { get; set; }
        public DateTime? TerminoEm { get; set; }
        public DateTime? ExcluidoEm { get; set; }

        // Nomes obtidos
        public string NomeCanalEnvio { get; set; }
        public string NomeTipoCampanha { get; set; }
        public string NomeSegmento { get; set; }
        public string NomeStatusCampanha { get; set; }
        /// <summary>
        /// The coupon fields sit after the name block but match CampanhaDto's CodigoCupom and
        /// IndiceBotaoCupom in type and meaning.
        /// </summary>
        public int? CodigoCupom { get; set; }
        public short? IndiceBotaoCupom { get; set; }
    }
}
