/*
 * Lookup entity for Firebird.ITEMPEDIDOTIPO: an integer code and a required description of at most
 * 50 characters. The order items that reference it start as an empty set.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.ITEMPEDIDOTIPO")]
    public class ITEMPEDIDOTIPO
    {
        public ITEMPEDIDOTIPO()
        {
            this.ITENSPEDIDO = new HashSet<ITENSPEDIDO>();
        }
    
        [Key]
        public int CODIGO { get; set; }
        [Required]
        [StringLength(50)]
        public string DESCRICAO { get; set; }
    
        public virtual ICollection<ITENSPEDIDO> ITENSPEDIDO { get; set; }
    }
}
