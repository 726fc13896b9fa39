/*
 * Maps one row keyed by a long CODIGO. It holds a local timestamp, a short status code and a
 * required MOTIVO of up to 255 characters, tied to an NFCE entity through the long NFCE value.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.EVENTONFCE")]
    public class EVENTONFCE
    {
        [Key]
        public long CODIGO { get; set; }

        public DateTime DATAHORALOCAL { get; set; }

        public long NFCE { get; set; }

        public short CODIGOSTATUS { get; set; }

        [Required]
        [StringLength(255)]
        public string MOTIVO { get; set; }

        /// <summary>
        /// Named NFCE1 because the long property NFCE already uses the name NFCE in this class.
        /// </summary>
        public virtual NFCE NFCE1 { get; set; }
    }
}
