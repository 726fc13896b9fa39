/*
 * Lookup entity keyed by a short CODIGO, with an optional NOME, a required one-character SISTEMA
 * value and a nullable EXCLUIDOEM timestamp.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.CRMTIPOCAMPANHA")]
    public class CRMTIPOCAMPANHA
    {
        [Key]
        public short CODIGO { get; set; }
        [StringLength(255)]
        public string NOME { get; set; }
        [Required]
        [StringLength(1)]
        public string SISTEMA { get; set; }
        public DateTime? EXCLUIDOEM { get; set; }

        /// <summary>
        /// Starts empty so campaigns can be added without a null check.
        /// </summary>
        public virtual ICollection<CRMCAMPANHA> CRMCAMPANHALIST { get; set; } = new HashSet<CRMCAMPANHA>();
    }
}
