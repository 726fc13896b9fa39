/*
 * Maps a Firebird.HISTORICOATUALIZACAO row with no navigation properties. It holds an insert time,
 * a required NOMERECURSO and an optional NOMEARQUIVO, each capped at 100 characters.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.HISTORICOATUALIZACAO")]
    public class HISTORICOATUALIZACAO
    {
        [Key]
        public int CODIGO { get; set; }
        public DateTime INSERIDOEM { get; set; }
        [Required]
        [StringLength(100)]
        public string NOMERECURSO { get; set; }
        [StringLength(100)]
        public string NOMEARQUIVO { get; set; }
    }
}
