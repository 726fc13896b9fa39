/*
 * Maps PRODUTOTIPO: a type is a key and a description of up to 50 characters, together with the
 * products that use it; the constructor starts that set empty.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("PRODUTOTIPO")]
public class ProductType
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }
    
    [Column("DESCRICAO")]
    [StringLength(50)]
    public string Description { get; set; } = string.Empty;
    
    // Navigation properties
    public virtual ICollection<Product> Products { get; set; }
    
    public ProductType()
    {
        Products = new HashSet<Product>();
    }
}
