/*
 * Maps PRODUTODETALHEWIZARD, a row that hangs a status and title on one ProductDetail and owns a
 * set of Wizard rows. The key and the foreign key are the same column, so a variant can have at
 * most one such row.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("PRODUTODETALHEWIZARD")]
public class ProductDetailWizard
{
    [Key]
    [Column("CODIGOPRODUTODETALHE")]
    public int ProductDetailId { get; set; }
    
    [Column("STATUS")]
    public short Status { get; set; }
    
    [Column("TITULO")]
    [StringLength(60)]
    public string Title { get; set; } = string.Empty;
    
    [Column("DATAINSERT")]
    public DateTime InsertDate { get; set; }
    
    [Column("DATAUPDATE")]
    public DateTime? UpdateDate { get; set; }
    
    [Column("DATADELETE")]
    public DateTime? DeleteDate { get; set; }
    
    // Navigation properties
    [ForeignKey("ProductDetailId")]
    public virtual ProductDetail ProductDetail { get; set; } = null!;
    
    public virtual ICollection<Wizard> Wizards { get; set; }
    
    public ProductDetailWizard()
    {
        // Starts empty so Wizard rows can be added before the entity is saved.
        Wizards = new HashSet<Wizard>();
    }
}
