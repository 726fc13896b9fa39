using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

/// <summary>
/// Quantity of the item already cancelled; the live quantity is Quantity minus this.
/// </summary>
public partial class OrderItem
{
    [Column("QUANTIDADECANCELADA")]
    public decimal CanceledQuantity { get; set; }
}
