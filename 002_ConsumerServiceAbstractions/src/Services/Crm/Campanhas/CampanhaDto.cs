/*
 * Storage shape whose text fields carry StringLength limits: 255 for Nome, NomeTemplate and
 * ParametrosTemplate, and 1500 for Mensagem. Validators that read these attributes reject longer
 * values.
 */
using Consumer.Abstractions.Data;
using Consumer.Abstractions.Services;
using System;
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Crm.Campanhas
{
    public class CampanhaDto
    {
        public int Codigo { get; set; }
        /// <summary>
        /// These non-nullable short codes default to 0 when unset. The nullable codes and dates
        /// below may be left null.
        /// </summary>
        public short CodigoTipoCampanha { get; set; }
        public short CodigoStatusCampanha { get; set; }
        public short CodigoCanalEnvio { get; set; }
        public short? CodigoSegmento { get; set; }
        public short? CodigoAgenda { get; set; }
        [StringLength(255)]
        public string Nome { get; set; }
        [StringLength(255)]
        public string NomeTemplate { get; set; }
        [StringLength(255)]
        public string ParametrosTemplate { get; set; }
        [StringLength(1500)]
        public string Mensagem { get; set; }
        public DateTime? InicioEm { get; set; }
        public DateTime? TerminoEm { get; set; }
        public DateTime? ExcluidoEm { get; set; }
        /// <summary>
        /// The coupon code and its button index are both nullable and are set independently of each
        /// other.
        /// </summary>
        public int? CodigoCupom { get; set; }
        public short? IndiceBotaoCupom { get; set; }
    }
}
