/*
 * Entity for Firebird.PRODUTOSTIPO: an int key, a required description of at most 200 characters
 * and a one-character DESCONTINUADO flag, along with its PRODUTOSOPCOES rows.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.PRODUTOSTIPO")]
    public partial class PRODUTOSTIPO
    {
        public PRODUTOSTIPO()
        {
            // The empty set lets options be added to a new type without a null check.
            this.PRODUTOSOPCOES = new HashSet<PRODUTOSOPCOES>();
        }
    
        [Key]
        public int CODIGO { get; set; }
        [Required]
        [StringLength(200)]
        public string DESCRICAO { get; set; }
        [Required]
        [StringLength(1)]
        public string DESCONTINUADO { get; set; }
    
        public virtual ICollection<PRODUTOSOPCOES> PRODUTOSOPCOES { get; set; }
    }
    
}
