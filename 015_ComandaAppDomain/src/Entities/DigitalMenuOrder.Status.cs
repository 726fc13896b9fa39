using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

public partial class DigitalMenuOrder
{
    /// <summary>
    /// Holds a <see cref="Enums.DigitalMenuOrderStatus"/> value.
    /// </summary>
    [Column("STATUS")]
    public short Status { get; set; }
}
