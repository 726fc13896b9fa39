/*
 * Maps PRODUTODETALHECOMPLEMENTO: each row links one ProductDetail to another ProductDetail
 * offered as its complement, and both links are required int keys. Because both navigations point
 * at the same entity type, a ForeignKey attribute ties each one to its own key column.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("PRODUTODETALHECOMPLEMENTO")]
public class ProductDetailComplement
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }
    
    [Column("CODIGOPRODUTODETALHE")]
    public int ProductDetailId { get; set; }
    
    [Column("CODIGOPRODUTODETALHECOMPLEMENTO")]
    public int ComplementId { get; set; }
    
    [Column("CODIGOGUID")]
    [StringLength(36)]
    public string CodeGuid { get; set; } = string.Empty;
    
    // Navigation properties
    [ForeignKey("ProductDetailId")]
    public virtual ProductDetail ProductDetail { get; set; } = null!;
    
    [ForeignKey("ComplementId")]
    public virtual ProductDetail Complement { get; set; } = null!;
    
    public ProductDetailComplement()
    {
    }
}
