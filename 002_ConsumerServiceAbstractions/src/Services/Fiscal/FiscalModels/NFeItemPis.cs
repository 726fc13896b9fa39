/*
 * Validation model for one item's PIS values: only Q06_CST is required, and each nullable numeric
 * field skips its Range check when null.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels
{
    public class NFeItemPis
    {
        public long? Codigo { get; set; }

        public string TipoAliquota { get; set; }

        /// <summary>
        /// StringLength(2) sets only a maximum, so one character passes; Required rejects null or
        /// empty.
        /// </summary>
        [Required]
        [StringLength(2)]
        public string Q06_CST { get; set; }

        [Range(0, Double.MaxValue)]
        public decimal? Q07_vBC { get; set; }

        [Range(0, 100)]
        public decimal? Q08_pPIS { get; set; }

        [Range(0, Double.MaxValue)]
        public decimal? Q09_vPIS { get; set; }

        [Range(0, Double.MaxValue)]
        public decimal? Q10_qBCProd { get; set; }

        [Range(0, Double.MaxValue)]
        public decimal? Q11_vAliqProd { get; set; }
    }
}
