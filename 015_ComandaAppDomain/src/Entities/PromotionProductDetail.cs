/*
 * Maps PROMOCAOPRODUTODETALHE, the join between a Promotion and a ProductDetail it covers, with an
 * optional PromotionalValueQuantity amount and a Type string. Both keys are required ints, so each
 * row names exactly one promotion and one variant.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("PROMOCAOPRODUTODETALHE")]
public class PromotionProductDetail
{
    /// <summary>
    /// The row has its own surrogate key, so nothing in this mapping stops the same promotion and
    /// variant from being paired in more than one row.
    /// </summary>
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }
    
    [Column("CODIGOPROMOCAO")]
    public int PromotionId { get; set; }
    
    [Column("CODIGOPRODUTODETALHE")]
    public int ProductDetailId { get; set; }
    
    [Column("VALORQTDPROMOCIONAL")]
    public decimal? PromotionalValueQuantity { get; set; }
    
    [Column("DATAINSERT")]
    public DateTime InsertDate { get; set; }
    
    [Column("DATAUPDATE")]
    public DateTime? UpdateDate { get; set; }
    
    [Column("DATADELETE")]
    public DateTime? DeleteDate { get; set; }
    
    [Column("VERSAOREG")]
    public short? VersionReg { get; set; }
    
    [Column("VERSAOSINC")]
    public short? VersionSync { get; set; }
    
    /// <summary>
    /// Type is capped at 20 characters and starts as an empty string rather than null.
    /// </summary>
    [Column("TIPO")]
    [StringLength(20)]
    public string Type { get; set; } = string.Empty;
    
    // Navigation properties
    [ForeignKey("PromotionId")]
    public virtual Promotion Promotion { get; set; } = null!;
    
    [ForeignKey("ProductDetailId")]
    public virtual ProductDetail ProductDetail { get; set; } = null!;
    
    public PromotionProductDetail()
    {
    }
}
