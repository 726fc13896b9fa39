/*
 * Payment entry of a fiscal document: nothing is marked required, three strings have maximum
 * lengths, and only YA03_vPag is range-checked.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels
{
    public class NFePagamento
    {
        public long? Codigo { get; set; }
        public int? CodPagamento { get; set; }
        public short YA01b_indPag { get; set; }
        public short YA02_tPag { get; set; }

        [StringLength(60)]
        public string YA02a_xPag { get; set; }

        /// <summary>
        /// Not nullable, so an unset payment reads as 0, which the lower bound of 0 still accepts.
        /// </summary>
        [Range(minimum: 0, Double.MaxValue)]
        public decimal YA03_vPag { get; set; }

        public short? YA04a_tpIntegra { get; set; }

        [StringLength(14)]
        public string YA05_CNPJ { get; set; }

        public short? YA06_tBand { get; set; }

        [StringLength(20)]
        public string YA07_cAut { get; set; }

        public short? WA05_cAdmCSat { get; set; }
    }
}
