/*
 * Per-item tax data attached to an NFITEM row, keyed by a long CODIGO that the application must
 * supply. The string columns hold short codes of three or six characters. Every decimal column is
 * nullable and has a Range check: some must lie between 0 and 100, and the rest only have to be
 * non-negative. A second code pair, UB69_CSTREG and UB70_CCLASSTRIBREG, comes with its own rate
 * and amount columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.NFITEMIBSCBS")]
    public class NFITEMIBSCBS
    {
        /// <summary>
        /// DatabaseGenerated None turns off the convention that makes a single numeric key an
        /// identity, so CODIGO must be set before insert, or the default 0 is saved.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long CODIGO { get; set; }
        [StringLength(3)]
        public string UB13_CST { get; set; }
        [StringLength(6)]
        public string UB14_CCLASSTRIB { get; set; }
        /// <summary>
        /// RangeAttribute lets null pass, so a missing value is valid; a value that is present must
        /// be 0 or more, so -0.01 fails and 0 passes.
        /// </summary>
        [Range(0, double.MaxValue)]
        public decimal? UB16_VBC { get; set; }
        /// <summary>
        /// Validated between 0 and 100 inclusive: 100 passes and 100.01 fails.
        /// </summary>
        [Range(0, 100)]
        public decimal? UB18_PIBSUF { get; set; }
        [Range(0, 100)]
        public decimal? UB22_PDIF { get; set; }
        [Range(0, double.MaxValue)]
        public decimal? UB23_VDIF { get; set; }
        [Range(0, double.MaxValue)]
        public decimal? UB25_VDEVTRIB { get; set; }
        [Range(0, 100)]
        public decimal? UB27_PREDALIQ { get; set; }
        [Range(0, 100)]
        public decimal? UB28_PALIQEFET { get; set; }
        [Range(0, double.MaxValue)]
        public decimal? UB35_VIBSUF { get; set; }
        [Range(0, 100)]
        public decimal? UB37_PIBSMUN { get; set; }
        [Range(0, 100)]
        public decimal? UB41_PDIF { get; set; }
        [Range(0, double.MaxValue)]
        public decimal? UB42_VDIF { get; set; }
        [Range(0, double.MaxValue)]
        public decimal? UB44_VDEVTRIB { get; set; }
        [Range(0, 100)]
        public decimal? UB46_PREDALIQ { get; set; }
        [Range(0, 100)]
        public decimal? UB47_PALIQEFET { get; set; }
        [Range(0, double.MaxValue)]
        public decimal? UB54_VIBSMUN { get; set; }
        [Range(0, double.MaxValue)]
        public decimal? UB54A_VIBS { get; set; }
        [Range(0, 100)]
        public decimal? UB56_PCBS { get; set; }
        [Range(0, 100)]
        public decimal? UB60_PDIF { get; set; }
        [Range(0, double.MaxValue)]
        public decimal? UB61_VDIF { get; set; }
        [Range(0, double.MaxValue)]
        public decimal? UB63_VDEVTRIB { get; set; }
        [Range(0, 100)]
        public decimal? UB65_PREDALIQ { get; set; }
        [Range(0, 100)]
        public decimal? UB66_PALIQEFET { get; set; }
        [Range(0, double.MaxValue)]
        public decimal? UB67_VCBS { get; set; }
        /// <summary>
        /// These columns reuse the three- and six-character limits of UB13_CST and UB14_CCLASSTRIB.
        /// </summary>
        [StringLength(3)]
        public string UB69_CSTREG { get; set; }
        [StringLength(6)]
        public string UB70_CCLASSTRIBREG { get; set; }
        [Range(0, 100)]
        public decimal? UB71_PALIQEFETREGIBSUF { get; set; }
        [Range(0, double.MaxValue)]
        public decimal? UB72_VTRIBREGIBSUF { get; set; }
        [Range(0, 100)]
        public decimal? UB72A_PALIQEFETREGIBSMUN { get; set; }
        [Range(0, double.MaxValue)]
        public decimal? UB72B_VTRIBREGIBSMUN { get; set; }
        [Range(0, 100)]
        public decimal? UB72C_PALIQEFETREGCBS { get; set; }
        [Range(0, double.MaxValue)]
        public decimal? UB72D_VTRIBREGCBS { get; set; }

        public virtual NFITEM NFITEM { get; set; }
    }
}
