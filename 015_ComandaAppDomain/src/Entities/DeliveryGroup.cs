/*
 * Maps a delivery group row with audit dates and an optional owning User. It also holds the
 * OrderDeliveryGroup links that tie orders to the group.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("GRUPOENTREGA")]
public class DeliveryGroup
{
    public DeliveryGroup()
    {
        // Created empty here so a new group can take links through Add without a null check.
        OrderDeliveryGroups = new HashSet<OrderDeliveryGroup>();
    }

    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    [Column("CODIGOUSUARIO")]
    public int? UserId { get; set; }

    [Column("DATAINSERT")]
    public DateTime InsertDate { get; set; }

    [Column("DATAUPDATE")]
    public DateTime? UpdateDate { get; set; }

    [Column("DATADELETE")]
    public DateTime? DeleteDate { get; set; }

    [ForeignKey("UserId")]
    public virtual User? User { get; set; }
    public virtual ICollection<OrderDeliveryGroup> OrderDeliveryGroups { get; set; }
}
