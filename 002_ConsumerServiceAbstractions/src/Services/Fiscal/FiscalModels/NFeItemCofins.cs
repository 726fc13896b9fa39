/*
 * Validation model for one item's COFINS values: only S06_CST is required, and since every numeric
 * field is nullable, a null passes its Range check.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels
{
    public class NFeItemCofins
    {
        public long? Codigo { get; set; }

        public string TipoAliquota { get; set; }

        [Required]
        [StringLength(2)]
        public string S06_CST { get; set; }

        [Range(0, Double.MaxValue)]
        public decimal? S07_vBC { get; set; }

        /// <summary>
        /// Capped at 100, unlike the other amounts, which only forbid negatives.
        /// </summary>
        [Range(0, 100)]
        public decimal? S08_pCOFINS { get; set; }

        [Range(0, Double.MaxValue)]
        public decimal? S09_qBCProd { get; set; }

        [Range(0, Double.MaxValue)]
        public decimal? S10_vAliqProd { get; set; }

        [Range(0, Double.MaxValue)]
        public decimal? S11_vCOFINS { get; set; }
    }
}
