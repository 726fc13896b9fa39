/*
 * Entity for Firebird.PRODUTOTIPO: an int key and a required description of at most 50 characters,
 * with the PRODUTOS rows that reference it seeded as an empty set.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.PRODUTOTIPO")]
    public partial class PRODUTOTIPO
    {
        public PRODUTOTIPO()
        {
            this.PRODUTOS = new HashSet<PRODUTOS>();
        }
    
        [Key]
        public int CODIGO { get; set; }
        [Required]
        [StringLength(50)]
        public string DESCRICAO { get; set; }
    
        public virtual ICollection<PRODUTOS> PRODUTOS { get; set; }
    }
    
}
