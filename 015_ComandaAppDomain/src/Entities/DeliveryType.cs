/*
 * Maps a delivery type lookup row with its audit dates and description, plus the Delivery rows
 * that point to it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("TIPOENTREGA")]
public class DeliveryType
{
    /// <summary>
    /// The collection starts empty rather than null, so a new instance accepts added deliveries
    /// directly.
    /// </summary>
    public DeliveryType() => Deliveries = new HashSet<Delivery>();

    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    [Column("DATAINSERT")]
    public DateTime InsertDate { get; set; }

    [Column("DATAUPDATE")]
    public DateTime? UpdateDate { get; set; }

    [Column("DATADELETE")]
    public DateTime? DeleteDate { get; set; }

    [Column("DESCRICAO")]
    [StringLength(255)]
    public string? Description { get; set; }
    public virtual ICollection<Delivery> Deliveries { get; set; }
}
