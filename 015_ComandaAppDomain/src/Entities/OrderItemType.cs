/*
 * Lookup of order item types, each with a description of up to 50 characters. The constructor
 * gives OrderItems an empty set, so the collection is never null on a new instance.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("ITEMPEDIDOTIPO")]
public class OrderItemType
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    [Column("DESCRICAO")]
    [StringLength(50)]
    public string Description { get; set; } = string.Empty;

    // Collections
    public virtual ICollection<OrderItem> OrderItems { get; set; }

    public OrderItemType()
    {
        OrderItems = new HashSet<OrderItem>();
    }
}
