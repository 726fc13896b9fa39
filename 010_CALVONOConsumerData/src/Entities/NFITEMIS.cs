/*
 * Per-item tax data for an NFITEM row, keyed by a long CODIGO that the application supplies rather
 * than the database, with three- and six-character code columns, a UB09_UTRIB string and nullable
 * decimals checked by Range.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.NFITEMIS")]
    public class NFITEMIS
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long CODIGO { get; set; }
        [StringLength(3)]
        public string UB02_CSTIS { get; set; }
        [StringLength(6)]
        public string UB03_CCLASSTRIBIS { get; set; }
        [Range(0, double.MaxValue)]
        public decimal? UB05_VBCIS { get; set; }
        /// <summary>
        /// UB06_PIS and UB07_PISESPEC must lie between 0 and 100, while the base, quantity and
        /// value columns only have to be non-negative.
        /// </summary>
        [Range(0, 100)]
        public decimal? UB06_PIS { get; set; }
        [Range(0, 100)]
        public decimal? UB07_PISESPEC { get; set; }
        [StringLength(6)]
        public string UB09_UTRIB { get; set; }
        [Range(0, double.MaxValue)]
        public decimal? UB10_QTRIB { get; set; }
        [Range(0, double.MaxValue)]
        public decimal? UB11_VIS { get; set; }

        public virtual NFITEM NFITEM { get; set; }
    }
}
