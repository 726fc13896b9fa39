/*
 * Per-machine row keyed by MAQUINAID (up to 253 characters), holding a short INTEGRACAOATIVA value
 * and a PORTA string of up to 30 characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.BINACONFIG")]
    public class BINACONFIG
    {
        [Key]
        [StringLength(253)]
        public string MAQUINAID { get; set; }
        public short INTEGRACAOATIVA { get; set; }
        [StringLength(30)]
        public string PORTA { get; set; }
    }
}
