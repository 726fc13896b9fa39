using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

/// <summary>
/// Order status and fiscal document fields written by the ComandaApp order repository.
/// </summary>
public partial class Order
{
    /// <summary>
    /// Holds a <see cref="Enums.OrderStatus"/> value.
    /// </summary>
    [Column("STATUSPEDIDO")]
    public short OrderStatus { get; set; }

    [Column("NUMERONOTAFISCAL")]
    [StringLength(60)]
    public string? InvoiceNumber { get; set; }

    [Column("TIPONOTAFISCAL")]
    public short? InvoiceType { get; set; }

    [Column("OBSERVACAO")]
    [StringLength(500)]
    public string? Observation { get; set; }
}
