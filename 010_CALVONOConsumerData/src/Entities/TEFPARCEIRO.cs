/*
 * Maps a Firebird.TEFPARCEIRO row: a short code and a required name of at most 20 characters, with
 * no relations.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.TEFPARCEIRO")]
    public class TEFPARCEIRO
    {
        [Key]
        public short CODIGO { get; set; }
        [Required]
        [StringLength(20)]
        public string NOME { get; set; }
    }
}
