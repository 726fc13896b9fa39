/*
 * Lookup of order origins, with a description, an insert time and an optional delete time. Orders
 * and order items refer to it, and both collections start as empty sets.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("PEDIDOORIGEM")]
public class OrderOrigin
{
    /// <summary>
    /// OrderItem.OrderOriginId defaults to 1, so new items that don't set an origin need a row with
    /// Id 1 here when they are saved.
    /// </summary>
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    [Column("DESCRICAO")]
    [StringLength(200)]
    public string Description { get; set; } = string.Empty;

    [Column("DATAINSERT")]
    public DateTime InsertDate { get; set; }

    [Column("DATADELETE")]
    public DateTime? DeleteDate { get; set; }

    // Collections
    public virtual ICollection<Order> Orders { get; set; }

    public virtual ICollection<OrderItem> OrderItems { get; set; }

    public OrderOrigin()
    {
        Orders = new HashSet<Order>();
        OrderItems = new HashSet<OrderItem>();
    }
}
