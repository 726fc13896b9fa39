/*
 * Entity for Firebird.SITUACAOTRIBUTARIAPIS with the same columns as the COFINS table: a
 * caller-supplied two-character code, a required description, a computed text column and two
 * optional strings, with ITEMPEDIDOFISCAL and PRODUTOS rows seeded as empty sets.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.SITUACAOTRIBUTARIAPIS")]
    public partial class SITUACAOTRIBUTARIAPIS
    {
        public SITUACAOTRIBUTARIAPIS()
        {
            this.ITEMPEDIDOFISCAL = new HashSet<ITEMPEDIDOFISCAL>();
            this.PRODUTOS = new HashSet<PRODUTOS>();
        }
    
        [Key]
        [StringLength(2)]
        public string CODIGO { get; set; }
        [Required]
        [StringLength(255)]
        public string DESCRICAO { get; set; }
        /// <summary>
        /// This field is mapped to a varchar column and marked Computed, so values set in code are
        /// ignored on save and the stored value is read back afterwards.
        /// </summary>
        [StringLength(32765)]
        [Column(TypeName="varchar")]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)] 
        public string CODIGODESCRICAO { get; set; }
        /// <summary>
        /// Optional, with at most 10 characters, like the field after it.
        /// </summary>
        [StringLength(10)]
        public string TIPOSALIQUOTANFCE { get; set; }
        [StringLength(10)]
        public string TIPOSALIQUOTACFE { get; set; }
    
        public virtual ICollection<ITEMPEDIDOFISCAL> ITEMPEDIDOFISCAL { get; set; }
        public virtual ICollection<PRODUTOS> PRODUTOS { get; set; }
    }
    
}
