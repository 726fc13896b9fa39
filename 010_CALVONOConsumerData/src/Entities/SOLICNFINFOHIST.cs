/*
 * Maps a row of the table named Firebird.SOLICNFINFOHIST: a key, insertion time, a CODSOLICNFINFO
 * number without a navigation property, and a message of up to 1000 characters.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.SOLICNFINFOHIST")]
    public class SOLICNFINFOHIST
    {
        [Key]
        public long CODIGO { get; set; }
        public DateTime INSERIDOEM { get; set; }
        public long CODSOLICNFINFO { get; set; }
        [StringLength(1000)]
        public string MENSAGEM { get; set; }
    }
}
