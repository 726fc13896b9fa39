/*
 * Maps INDICADORPRODUCAO with a short key, a name of up to 50 characters and a one-character
 * Acronym, plus the products that reference it; the constructor starts that collection empty.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("INDICADORPRODUCAO")]
public class ProductionIndicator
{
    [Key]
    [Column("CODIGO")]
    public short Id { get; set; }
    
    [Column("NOME")]
    [StringLength(50)]
    public string Name { get; set; } = string.Empty;
    
    [Column("SIGLA")]
    [StringLength(1)]
    public string Acronym { get; set; } = string.Empty;
    
    // Navigation properties
    public virtual ICollection<Product> Products { get; set; }
    
    public ProductionIndicator()
    {
        Products = new HashSet<Product>();
    }
}
