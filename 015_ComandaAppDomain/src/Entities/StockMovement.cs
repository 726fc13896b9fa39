/*
 * Maps ESTOQUEMOVIMENTACAO: each row records a stock movement of one ProductDetail, with
 * InitialQuantity, Quantity and FinalQuantity as separate nullable columns. It can also hold an
 * order item, a user and a purchase value. A movement can point at another movement through
 * ReversalMovementId, and ReversedMovements is the collection side of that self-reference.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("ESTOQUEMOVIMENTACAO")]
public class StockMovement
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }
    
    [Column("CODIGOPRODUTODETALHE")]
    public int ProductDetailId { get; set; }
    
    /// <summary>
    /// OrderItemId and UserId are nullable, so a movement can exist with no order item or user; the
    /// matching navigations are nullable too.
    /// </summary>
    [Column("CODIGOITEMPEDIDO")]
    public int? OrderItemId { get; set; }
    
    [Column("CODIGOUSUARIO")]
    public int? UserId { get; set; }
    
    /// <summary>
    /// All three quantities are stored as given. Nothing here derives FinalQuantity from the other
    /// two, so any relation among them is kept by whoever writes the row.
    /// </summary>
    [Column("QTDINICIAL")]
    public decimal? InitialQuantity { get; set; }
    
    [Column("QTD")]
    public decimal? Quantity { get; set; }
    
    [Column("QTDFINAL")]
    public decimal? FinalQuantity { get; set; }
    
    [Column("VALORCOMPRA")]
    public decimal? PurchaseValue { get; set; }
    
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
    /// Type and Observation have no initializer and are null on a new instance; Type is limited to
    /// one character.
    /// </summary>
    [Column("TIPO")]
    [StringLength(1)]
    public string Type { get; set; }
    
    [Column("CODIGOMOVIMENTACAOESTORNO")]
    public int? ReversalMovementId { get; set; }
    
    [Column("OBSERVACAO")]
    [StringLength(255)]
    public string Observation { get; set; }
    
    // Navigation properties
    [ForeignKey("ProductDetailId")]
    public virtual ProductDetail ProductDetail { get; set; } = null!;
    
    [ForeignKey("OrderItemId")]
    public virtual OrderItem? OrderItem { get; set; }
    
    [ForeignKey("UserId")]
    public virtual User? User { get; set; }
    
    [ForeignKey("ReversalMovementId")]
    public virtual StockMovement? ReversalMovement { get; set; }
    
    public virtual ICollection<StockMovement> ReversedMovements { get; set; }
    
    public StockMovement()
    {
        ReversedMovements = new HashSet<StockMovement>();
    }
}
