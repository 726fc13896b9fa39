/*
 * Entity keyed by a short CODIGO, with a required NOME and three timestamps, listing its AGENDADIA
 * and CRMCAMPANHA rows in sets that start empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.AGENDA")]
    public class AGENDA
    {
        [Key]
        public short CODIGO { get; set; }
        [Required]
        [StringLength(255)]
        public string NOME { get; set; }
        /// <summary>
        /// Non-nullable, so an unset value is stored as DateTime.MinValue; only ALTERADOEM and
        /// EXCLUIDOEM may be null.
        /// </summary>
        public DateTime INSERIDOEM { get; set; }
        public DateTime? ALTERADOEM { get; set; }
        public DateTime? EXCLUIDOEM { get; set; }

        public virtual ICollection<AGENDADIA> AGENDADIALIST { get; set; } = new HashSet<AGENDADIA>();
        public virtual ICollection<CRMCAMPANHA> CRMCAMPANHALIST { get; set; } = new HashSet<CRMCAMPANHA>();
    }
}
