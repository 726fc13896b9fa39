/*
 * Per-machine settings row keyed by MAQUINAID (up to 253 characters), holding a model, a port and
 * serial parameters plus two integer read settings.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.BALANCACONFIG")]
    public class BALANCACONFIG
    {
        [Key]
        [StringLength(253)]
        public string MAQUINAID { get; set; }
        public short INTEGRACAOATIVA { get; set; }
        [StringLength(50)]
        public string MODELO { get; set; }
        [StringLength(5)]
        public string PORTA { get; set; }
        /// <summary>
        /// BAUD and DATABITS may be null, while STOPBITS and PARITY are stored as text, so whatever
        /// reads them must convert them itself.
        /// </summary>
        public Nullable<int> BAUD { get; set; }
        public Nullable<short> DATABITS { get; set; }
        [StringLength(10)]
        public string STOPBITS { get; set; }
        [StringLength(10)]
        public string PARITY { get; set; }
        /// <summary>
        /// These ints cannot be null and hold 0 when never set.
        /// </summary>
        public int LEITURAINTERVAL { get; set; }
        public int LEITURATIMEOUT { get; set; }
    }
}
