/*
 * Pairs an order with a table number; no property here is marked as the key.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("PEDIDOMESAS")]
public class OrderTable
{
    [Column("CODIGOPEDIDO")]
    public int OrderId { get; set; }

    [Column("NUMERO")]
    public int Number { get; set; }

    // Navigation property
    [ForeignKey("OrderId")]
    public virtual Order Order { get; set; }
}
