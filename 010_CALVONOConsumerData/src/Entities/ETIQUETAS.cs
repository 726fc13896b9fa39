/*
 * Maps one row of the table named in its Table attribute to an EF entity keyed by CODIGO. It holds
 * a required DESCRICAO, a required one-character TIPO and a short ORDEM. Its four virtual
 * collections start as empty HashSets in the constructor, so children can be added to a new
 * instance right away.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.ETIQUETAS")]
    public class ETIQUETAS
    {
        public ETIQUETAS()
        {
            PRODUTOCOMPLEMENTOETIQUETA = new HashSet<PRODUTOCOMPLEMENTOETIQUETA>();
            PRODUTOS = new HashSet<PRODUTOS>();
            COMPLEMENTOS = new HashSet<COMPLEMENTOS>();
            OBSERVACOES = new HashSet<OBSERVACOES>();
        }

        [Key]
        public int CODIGO { get; set; }

        [Required]
        [StringLength(50)]
        public string DESCRICAO { get; set; }

        /// <summary>
        /// The column type date keeps only the day. A value set to 14:30 on some day reads back as
        /// midnight of that day after a round trip.
        /// </summary>
        [Column(TypeName = "date")]
        public DateTime? DATADELETE { get; set; }

        [Required]
        [StringLength(1)]
        public string TIPO { get; set; }

        /// <summary>
        /// A non-null short, so it ranges from -32768 to 32767 and starts at 0 on a new instance.
        /// </summary>
        public short ORDEM { get; set; }

        public short? VERSAOREG { get; set; }

        public short? VERSAOSINC { get; set; }

        /// <summary>
        /// The 36-character cap exactly fits the default hyphenated text of Guid.ToString().
        /// </summary>
        [StringLength(36)]
        public string CODIGOGUID { get; set; }
        /// <summary>
        /// Moment the row was last sent to the online catalogue; null while still pending.
        /// </summary>
        public DateTime? ULTIMOENVIOEM { get; set; }

        public virtual ICollection<PRODUTOCOMPLEMENTOETIQUETA> PRODUTOCOMPLEMENTOETIQUETA { get; set; }

        public virtual ICollection<PRODUTOS> PRODUTOS { get; set; }

        public virtual ICollection<COMPLEMENTOS> COMPLEMENTOS { get; set; }

        public virtual ICollection<OBSERVACOES> OBSERVACOES { get; set; }
    }
}
