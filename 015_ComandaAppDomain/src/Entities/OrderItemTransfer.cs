/*
 * Logs that an order item moved from one order to another, with the time of the move.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("ITEMPEDIDOTRANSF")]
public class OrderItemTransfer
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    [Column("INSERIDOEM")]
    public DateTime InsertedAt { get; set; }

    /// <summary>
    /// Both order navigations target Order, so each one names its own foreign key. Without that
    /// pairing, the two relationships could not be told apart by convention.
    /// </summary>
    [Column("CODPEDIDOORIGEM")]
    public int OriginOrderId { get; set; }

    [Column("CODPEDIDODESTINO")]
    public int DestinationOrderId { get; set; }

    [Column("CODITEMPEDIDO")]
    public int OrderItemId { get; set; }

    // Navigation properties
    [ForeignKey("OriginOrderId")]
    public virtual Order OriginOrder { get; set; }

    [ForeignKey("DestinationOrderId")]
    public virtual Order DestinationOrder { get; set; }

    [ForeignKey("OrderItemId")]
    public virtual OrderItem OrderItem { get; set; }
}
