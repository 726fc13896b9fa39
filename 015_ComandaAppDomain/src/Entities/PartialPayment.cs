/*
 * Maps one PAGAMENTOPARCIAL row. Each row ties a single order item to an optional payment and an
 * optional amount, with insert, update and delete timestamps.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("PAGAMENTOPARCIAL")]
public class PartialPayment
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    [Column("CODIGOITEMPEDIDO")]
    public int OrderItemId { get; set; }

    /// <summary>
    /// This key is nullable, so a row can name its order item before any payment is linked to it.
    /// The Payment navigation is nullable to match.
    /// </summary>
    [Column("CODIGOPAGAMENTO")]
    public int? PaymentId { get; set; }

    [Column("VALOR")]
    public decimal? Value { get; set; }

    [Column("DATAINSERT")]
    public DateTime InsertDate { get; set; }

    [Column("DATAUPDATE")]
    public DateTime? UpdateDate { get; set; }

    [Column("DATADELETE")]
    public DateTime? DeleteDate { get; set; }

    // Navigation
    [ForeignKey("OrderItemId")]
    public virtual OrderItem OrderItem { get; set; } = null!;

    [ForeignKey("PaymentId")]
    public virtual Payment? Payment { get; set; }
}
