/*
 * Maps a Firebird.COMPLEMENTOS row: a required description of at most 40 characters and a decimal
 * VALOR, plus an ETIQUETAS collection that the constructor creates empty.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.COMPLEMENTOS")]
    public class COMPLEMENTOS
    {
        public COMPLEMENTOS()
        {
            this.ETIQUETAS = new HashSet<ETIQUETAS>();
        }

        [Key]
        public int CODIGO { get; set; }
        [Required]
        [StringLength(40)]
        public string DESCRICAO { get; set; }
        public decimal VALOR { get; set; }

        public virtual ICollection<ETIQUETAS> ETIQUETAS { get; set; }
    }
}
