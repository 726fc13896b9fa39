/*
 * Maps one row of the table named in its Table attribute to an Entity Framework entity keyed by
 * the short CODIGO. The StringLength caps set column sizes and are checked by EF validation on
 * SaveChanges. Three virtual collections link it to CONFIGNFCE, POS and FORMASPAGAMENTO; the
 * constructor fills two of them.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.CREDENCIADORACARTAO")]
    public class CREDENCIADORACARTAO
    {
        /// <summary>
        /// Starts both collections as empty HashSets so code can add related rows to a new instance
        /// without a null check. HashSet compares these entities by reference, so two separate
        /// objects with the same key both stay in the set.
        /// </summary>
        public CREDENCIADORACARTAO()
        {
            CONFIGNFCE = new HashSet<CONFIGNFCE>();
            POS = new HashSet<POS>();
        }

        [Key]
        public short CODIGO { get; set; }

        [Required]
        [StringLength(255)]
        public string NOME { get; set; }

        [StringLength(14)]
        public string CNPJ { get; set; }

        [StringLength(60)]
        public string CODIGOESTABELECIMENTO { get; set; }

        [StringLength(36)]
        public string CHAVEREQUISICAO { get; set; }

        /// <summary>
        /// Being a non-nullable short, it is never null in memory; a new instance holds 0 until
        /// set.
        /// </summary>
        [Required]
        public short CODIGOFISCAL { get; set; }

        [StringLength(1)]
        public string SISTEMA { get; set; }

        public virtual ICollection<CONFIGNFCE> CONFIGNFCE { get; set; }

        public virtual ICollection<POS> POS { get; set; }

        /// <summary>
        /// The constructor doesn't assign this collection, so on an instance made with new it stays
        /// null until EF loads it or code sets it.
        /// </summary>
        public virtual ICollection<FORMASPAGAMENTO> FORMASPAGAMENTO { get; set; }
    }
}
