/*
 * Entity whose four one-character columns together form the key, with three binary image columns
 * stored alongside them.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.APARENCIA")]
    public class APARENCIA
    {
        /// <summary>
        /// Column Order fixes each part's position in the composite key, so a lookup by key must
        /// pass CORFUNDO, POSICAO, OCULTARTEXTO and CONFIGURADO in that order.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        [StringLength(1)]
        public string CORFUNDO { get; set; }
        [Key]
        [Column(Order = 1)]
        [StringLength(1)]
        public string POSICAO { get; set; }
        [Key]
        [Column(Order = 2)]
        [StringLength(1)]
        public string OCULTARTEXTO { get; set; }
        [Key]
        [Column(Order = 3)]
        [StringLength(1)]
        public string CONFIGURADO { get; set; }
        /// <summary>
        /// The byte arrays are not part of the key and may be null.
        /// </summary>
        public byte[] IMAGEM { get; set; }
        public byte[] LOGO { get; set; }
        public byte[] LOGOMELDANIA { get; set; }
    }
}
