/*
 * Maps the FDBSERVICE table in schema Firebird to a flat entity of status, IP, host, path and note
 * strings with insert and update times.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Spatial;

    [Table("Firebird.FDBSERVICE")]
    public partial class FDBSERVICE
    {
        [StringLength(20)]
        [Column(Order = 0)]
        public string STATUSFDB { get; set; }

        [StringLength(20)]
        [Column(Order = 1)]
        public string NOVOIP { get; set; }

        [StringLength(100)]
        [Column(Order = 2)]
        public string NOVOHOST { get; set; }

        [StringLength(255)]
        [Column(Order = 3)]
        public string NOVOCAMINHOFDB { get; set; }

        [StringLength(255)]
        [Column(Order = 4)]
        public string OBSERVACAO { get; set; }

        /// <summary>
        /// DATAINSERT alone is the key, so each row needs a distinct insert time; the context
        /// treats two instances with equal DATAINSERT as the same entity.
        /// </summary>
        [Key]
        [Column(Order = 5)]
        public DateTime DATAINSERT { get; set; }

        public DateTime? DATAUPDATE { get; set; }
    }
}
