/*
 * Links one promotion to one order item. Neither property carries a Key attribute, and each
 * navigation names its own foreign key property.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("ITEMPEDIDOPROMOCAO")]
public class OrderItemPromotion
{
    [Column("CODIGOPROMOCAO")]
    public int PromotionId { get; set; }

    [Column("CODIGOPROITEMPEDIDO")]
    public int OrderItemId { get; set; }

    // Navigation properties
    [ForeignKey("PromotionId")]
    public virtual Promotion Promotion { get; set; }

    [ForeignKey("OrderItemId")]
    public virtual OrderItem OrderItem { get; set; }
}
