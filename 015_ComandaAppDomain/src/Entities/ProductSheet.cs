/*
 * Maps PRODUTOFICHA: each row joins a main ProductDetail to an item ProductDetail, with an
 * optional quantity and promotional price. Both keys are required and point at the same table, so
 * each navigation names its key column explicitly.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("PRODUTOFICHA")]
public class ProductSheet
{
    [Key]
    [Column("CODIGO")]
    public int Code { get; set; }
    
    [Column("CODIGOPRODUTODETALHE")]
    public int ProductDetailCode { get; set; }
    
    [Column("CODIGOPRODUTODETALHEITEM")]
    public int ProductDetailItemCode { get; set; }
    
    [Column("QUANTIDADE")]
    public decimal? Quantity { get; set; }
    
    [Column("PRECOPROMO")]
    public decimal? PromoPrice { get; set; }
    
    // Navigation properties
    [ForeignKey("ProductDetailCode")]
    public virtual ProductDetail ProductDetail { get; set; } = null!;
    
    [ForeignKey("ProductDetailItemCode")]
    public virtual ProductDetail ProductDetailItem { get; set; } = null!;
    
    public ProductSheet()
    {
    }
}
