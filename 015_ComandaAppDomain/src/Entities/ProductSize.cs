/*
 * Maps PRODUTOTAMANHO: a size belongs to one CustomizedProduct through a required key, and it
 * lists the ProductDetail rows that reference it through their nullable ProductSizeId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("PRODUTOTAMANHO")]
public class ProductSize
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }
    
    [Column("CODIGOPRODUTOPERSONALIZADO")]
    public int CustomizedProductId { get; set; }
    
    /// <summary>
    /// A new size holds 2 here unless the caller sets another value.
    /// </summary>
    [Column("QTDMAXIMAPARTES")]
    public short MaximumPartsQuantity { get; set; } = 2;
    
    /// <summary>
    /// Description and Acronym both allow up to 30 characters and start as empty strings, not null.
    /// </summary>
    [Column("DESCRICAO")]
    [StringLength(30)]
    public string Description { get; set; } = string.Empty;
    
    [Column("SIGLA")]
    [StringLength(30)]
    public string Acronym { get; set; } = string.Empty;
    
    [Column("CODIGOGUID")]
    [StringLength(36)]
    public string CodeGuid { get; set; } = string.Empty;
    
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
    
    // Navigation properties
    [ForeignKey("CustomizedProductId")]
    public virtual CustomizedProduct CustomizedProduct { get; set; } = null!;
    
    public virtual ICollection<ProductDetail> ProductDetails { get; set; }
    
    public ProductSize()
    {
        // An empty set lets callers attach details to a new size before saving it.
        ProductDetails = new HashSet<ProductDetail>();
    }
}
