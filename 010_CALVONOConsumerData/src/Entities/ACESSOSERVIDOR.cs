/*
 * Entity row keyed by an integer CODIGO, with a required CLIENTE string of up to 255 characters
 * and two non-null timestamps.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.ACESSOSERVIDOR")]
    public class ACESSOSERVIDOR
    {
        [Key]
        public int CODIGO { get; set; }
        /// <summary>
        /// [Required] fails validation for null, empty or whitespace-only text.
        /// </summary>
        [Required]
        [StringLength(255)]
        public string CLIENTE { get; set; }
        public System.DateTime DATACADASTRO { get; set; }
        public System.DateTime ULTIMOACESSO { get; set; }
    }
}
