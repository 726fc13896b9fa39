/*
 * Key-value row: a required PARAMETRO of up to 50 characters and an unbounded VALOR text, keyed by
 * CODIGO, with insert, update and delete timestamps.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.CONFIGURACAOTEXTO")]
    public class CONFIGURACAOTEXTO
    {
        [Key]
        public int CODIGO { get; set; }
        [Required]
        [StringLength(50)]
        public string PARAMETRO { get; set; }
        public DateTime DATAINSERT { get; set; }
        public DateTime? DATAUPDATE { get; set; }
        public DateTime? DATADELETE { get; set; }
        /// <summary>
        /// With no StringLength, VALOR has no length validation.
        /// </summary>
        public string VALOR { get; set; }
    }
}
