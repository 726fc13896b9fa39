/*
 * Maps a Firebird.GRUPODRE row with an Int16 code, an Int16 ORDEM value, a required description of
 * up to 50 characters, and the CATEGORIACONTAS rows that reference it, created empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.GRUPODRE")]
    public class GRUPODRE
    {
        public GRUPODRE()
        {
            this.CATEGORIACONTAS = new HashSet<CATEGORIACONTAS>();
        }

        [Key]
        public Int16 CODIGO { get; set; }
        public Int16 ORDEM { get; set; }
        [Required]
        [StringLength(50)]
        public string DESCRICAO { get; set; }

        public virtual ICollection<CATEGORIACONTAS> CATEGORIACONTAS { get; set; }
    }
}
