/*
 * Maps a Firebird.CATEGORIACONTAS row that relates to rows of its own type through
 * CATEGORIACONTAS1 and CATEGORIACONTAS2. It also links CONTASPAGAR, PAGAMENTOS and an optional
 * GRUPODRE.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.CATEGORIACONTAS")]
    public class CATEGORIACONTAS
    {
        /// <summary>
        /// Only the three collections are created here; the single references CATEGORIACONTAS2 and
        /// GRUPODRE start null.
        /// </summary>
        public CATEGORIACONTAS()
        {
            this.CATEGORIACONTAS1 = new HashSet<CATEGORIACONTAS>();
            this.CONTASPAGAR = new HashSet<CONTASPAGAR>();
            this.PAGAMENTOS = new HashSet<PAGAMENTOS>();
        }

        [Key]
        public int CODIGO { get; set; }
        [Required]
        [StringLength(50)]
        public string DESCRICAO { get; set; }
        /// <summary>
        /// This column is nullable, so a category may carry no CODIGOPAI value at all.
        /// </summary>
        public Nullable<int> CODIGOPAI { get; set; }
        [Required]
        [StringLength(1)]
        public string TIPO { get; set; }
        public Nullable<short> VERSAOREG { get; set; }
        public Nullable<short> VERSAOSINC { get; set; }
        /// <summary>
        /// Declared as Int16 to match the Int16 CODIGO of GRUPODRE; null means the row has no group
        /// value.
        /// </summary>
        public Nullable<Int16> CODIGOGRUPODRE { get; set; }
        public Nullable<DateTime> EXCLUIDAEM { get; set; }

        public virtual ICollection<CATEGORIACONTAS> CATEGORIACONTAS1 { get; set; }
        public virtual CATEGORIACONTAS CATEGORIACONTAS2 { get; set; }
        public virtual ICollection<CONTASPAGAR> CONTASPAGAR { get; set; }
        public virtual ICollection<PAGAMENTOS> PAGAMENTOS { get; set; }
        public virtual GRUPODRE GRUPODRE { get; set; }
    }
}
