/*
 * Maps the PRODUTODETALHE table as an EF Core entity: one row per variant of a Product, optionally
 * tied to a ProductSize, carrying prices, stock figures, channel flags and timestamps. The
 * attributes alone fix the column names, the key and the two foreign keys. The collections are the
 * many sides of rows in other tables that point back at a variant, and the constructor fills them
 * so code can add to them on a new instance.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("PRODUTODETALHE")]
public class ProductDetail
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }
    
    [Column("CODIGOPRODUTO")]
    public int ProductId { get; set; }
    
    /// <summary>
    /// Nullable, so a variant may have no size; when set, it must match a ProductSize key, and the
    /// variant then appears in that size's ProductDetails.
    /// </summary>
    [Column("CODIGOPRODUTOTAMANHO")]
    public int? ProductSizeId { get; set; }
    
    /// <summary>
    /// Cost is optional while SalePrice is required; a missing cost reads as null, not zero.
    /// </summary>
    [Column("PRECOCUSTO")]
    public decimal? CostPrice { get; set; }
    
    [Column("PRECOVENDA")]
    public decimal SalePrice { get; set; }
    
    [Column("ESTOQUEATUAL")]
    public decimal? CurrentStock { get; set; }
    
    [Column("ESTOQUEMINIMO")]
    public decimal? MinimumStock { get; set; }
    
    [Column("ESTOQUECONTROLADO")]
    public bool StockControlled { get; set; }
    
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
    /// New instances start with 1 in this and the next three columns, while Totem starts at 0; EF
    /// writes whatever value the object holds at insert.
    /// </summary>
    [Column("DESKTOP")]
    public short Desktop { get; set; } = 1;
    
    [Column("COMANDAMOBILE")]
    public short MobileCommand { get; set; } = 1;
    
    [Column("CARDAPIODIGITAL")]
    public short DigitalMenu { get; set; } = 1;
    
    [Column("MELDANIA")]
    public short OnlineMenu { get; set; } = 1;
    
    [Column("DATAPAUSADO")]
    public DateTime? PausedDate { get; set; }
    
    /// <summary>
    /// StringLength(14) limits the barcode to 14 characters, both in validation and in the column
    /// size of the EF model; null means no barcode.
    /// </summary>
    [Column("CODIGOBARRA")]
    [StringLength(14)]
    public string? Barcode { get; set; }
    
    [Column("TOTEM")]
    public short Totem { get; set; }
    
    [Column("CODIGOGUID")]
    [StringLength(36)]
    public string CodeGuid { get; set; } = string.Empty;
    
    // Navigation properties
    [ForeignKey("ProductId")]
    public virtual Product Product { get; set; } = null!;
    
    [ForeignKey("ProductSizeId")]
    public virtual ProductSize? ProductSize { get; set; }
    
    public virtual ICollection<ProductDetailComplement> ProductDetailComplements { get; set; }
    public virtual ICollection<OrderItemSheet> OrderItemSheets { get; set; }
    /// <summary>
    /// There are two collections of the same ProductSheet type. ProductSheet holds two keys to
    /// ProductDetail, so EF must pair each collection with one of those keys to tell a variant's
    /// sheets as main from the sheets where it is the item.
    /// </summary>
    public virtual ICollection<ProductSheet> ProductSheetsAsMain { get; set; }
    public virtual ICollection<ProductSheet> ProductSheetsAsItem { get; set; }
    /// <summary>
    /// Combo sections this variant owns, and the combo options in which it is offered.
    /// </summary>
    public virtual ICollection<ComboItem> ComboItems { get; set; }
    public virtual ICollection<ComboItemOption> ComboItemOptions { get; set; }

    /// <summary>
    /// Filled by queries: whether a live wizard question hangs on this variant.
    /// </summary>
    [NotMapped]
    public bool HasQuestions { get; set; }
    
    /// <summary>
    /// Filling every collection with an empty HashSet means adding related rows to a fresh, unsaved
    /// variant never hits a null reference; EF runs this constructor before it loads the data.
    /// </summary>
    public ProductDetail()
    {
        ProductDetailComplements = new HashSet<ProductDetailComplement>();
        ProductSheetsAsMain = new HashSet<ProductSheet>();
        ProductSheetsAsItem = new HashSet<ProductSheet>();
        OrderItemSheets = new HashSet<OrderItemSheet>();
        ComboItems = new HashSet<ComboItem>();
        ComboItemOptions = new HashSet<ComboItemOption>();
    }
}
