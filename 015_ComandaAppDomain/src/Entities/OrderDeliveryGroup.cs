/*
 * Maps each order to a delivery group for Entity Framework, with an optional sequence and the time
 * the row was inserted, on the PEDIDOGRUPOENTREGA table.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("PEDIDOGRUPOENTREGA")]
public class OrderDeliveryGroup
{
    /// <summary>
    /// The key is the order id alone, so an order can hold only one row here.
    /// </summary>
    [Key]
    [Column("CODIGOPEDIDO")]
    public int OrderId { get; set; }

    [Column("CODIGOGRUPOENTREGA")]
    public int DeliveryGroupId { get; set; }

    [Column("SEQUENCIA")]
    public int? Sequence { get; set; }

    [Column("DATAINSERT")]
    public DateTime InsertDate { get; set; }

    // Navigation properties
    [ForeignKey("OrderId")]
    public virtual Order Order { get; set; }

    [ForeignKey("DeliveryGroupId")]
    public virtual DeliveryGroup DeliveryGroup { get; set; }
}
