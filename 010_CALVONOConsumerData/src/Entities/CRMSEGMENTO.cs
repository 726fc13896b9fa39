/*
 * Segment entity keyed by a short CODIGO, with an optional name, a required one-character SISTEMA
 * value and a nullable EXCLUIDOEM timestamp, linking to the campaigns that use it and to its
 * CRMSEGMENTOCONFIG rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.CRMSEGMENTO")]
    public class CRMSEGMENTO
    {
        [Key]
        public short CODIGO { get; set; }
        [StringLength(255)]
        public string NOME { get; set; }
        [Required]
        [StringLength(1)]
        public string SISTEMA { get; set; }
        public DateTime? EXCLUIDOEM { get; set; }

        public virtual ICollection<CRMCAMPANHA> CRMCAMPANHALIST { get; set; } = new HashSet<CRMCAMPANHA>();
        public virtual ICollection<CRMSEGMENTOCONFIG> CRMSEGMENTOCONFIGLIST { get; set; } = new HashSet<CRMSEGMENTOCONFIG>();

        /// <summary>
        /// Both collections are empty on each new instance.
        /// </summary>
        public CRMSEGMENTO()
        {
            CRMSEGMENTOCONFIGLIST = new HashSet<CRMSEGMENTOCONFIG>();
        }
    }
}
