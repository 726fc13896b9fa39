/*
 * Maps extra data for an order: a rating, a password, a comment and audit dates. It is keyed by
 * the order's own Id, which makes it a one-to-one link with Order.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("PEDIDOCARDAPIO")]
public partial class DigitalMenuOrder
{
    [Key]
    [Column("CODIGOPEDIDO")]
    public int OrderId { get; set; }

    [Column("NOTA")]
    public int? Rating { get; set; }

    [Column("DATAINSERT")]
    public DateTime InsertDate { get; set; }

    [Column("DATAUPDATE")]
    public DateTime? UpdateDate { get; set; }

    [Column("DATADELETE")]
    public DateTime? DeleteDate { get; set; }

    [Column("SENHA")]
    [StringLength(20)]
    public string? Password { get; set; }

    [Column("COMENTARIO")]
    [StringLength(500)]
    public string? Comment { get; set; }

    /// <summary>
    /// Marked null! because the link is required, yet it stays null on a new instance until it is
    /// assigned or loaded.
    /// </summary>
    [ForeignKey("OrderId")]
    public virtual Order Order { get; set; } = null!;
}
