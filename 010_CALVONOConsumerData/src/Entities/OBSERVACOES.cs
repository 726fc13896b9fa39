/*
 * Maps the Firebird.OBSERVACOES table to an entity with a required 40-character description. The
 * constructor starts ETIQUETAS as an empty HashSet, so a new instance has a usable collection.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities {
    [Table( "Firebird.OBSERVACOES" )]
    public partial class OBSERVACOES {

        public OBSERVACOES() {
            this.ETIQUETAS = new HashSet<ETIQUETAS>();
        }

        [Key]
        public int CODIGO { get; set; }

        [Required]
        [StringLength(40)]
        public string DESCRICAO { get; set; }

        public virtual ICollection<ETIQUETAS> ETIQUETAS { get; set; }

    }

}
