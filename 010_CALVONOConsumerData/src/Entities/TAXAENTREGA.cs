/*
 * Entity for a delivery fee: a required description, a VALOR, optional estimated minutes and a
 * temporary pause window. It carries collections of the contacts, deliveries, polygons and
 * postal-code rows linked to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.TAXAENTREGA")]
    public class TAXAENTREGA
    {
        /// <summary>
        /// All four collections start empty, so a new instance never exposes a null navigation
        /// before loading.
        /// </summary>
        public TAXAENTREGA()
        {
            CONTATOS = new HashSet<CONTATOS>();
            DELIVERY = new HashSet<DELIVERY>();
            TAXAENTREGAPOLIGONO = new HashSet<TAXAENTREGAPOLIGONO>();
            TAXAENTREGACEP = new HashSet<TAXAENTREGACEP>();
        }

        [Key]
        public int CODIGO { get; set; }

        [Required]
        [StringLength(50)]
        public string DESCRICAO { get; set; }

        public decimal VALOR { get; set; }

        /// <summary>
        /// DESCONTINUADO is a required one-character text flag rather than a bool.
        /// </summary>
        [Required]
        [StringLength(1)]
        public string DESCONTINUADO { get; set; }

        public int? TEMPOESTIMADOMINUTOS { get; set; }

        /// <summary>
        /// Both pause bounds are nullable, so a row may hold a start, an end, both or neither.
        /// </summary>
        public DateTime? PAUSATEMPORARIAINICIO { get; set; }

        public DateTime? PAUSATEMPORARIAFIM { get; set; }

        public DateTime DATAINSERT { get; set; }

        public DateTime? DATAUPDATE { get; set; }

        public DateTime? DATADELETE { get; set; }

        public short? VERSAOREG { get; set; }

        public short? VERSAOSINC { get; set; }

        [StringLength(36)]
        public string CODIGOGUID { get; set; }

        public virtual ICollection<CONTATOS> CONTATOS { get; set; }

        public virtual ICollection<DELIVERY> DELIVERY { get; set; }

        public virtual ICollection<TAXAENTREGAPOLIGONO> TAXAENTREGAPOLIGONO { get; set; }

        public virtual ICollection<TAXAENTREGACEP> TAXAENTREGACEP { get; set; }
    }
}
