/*
 * Maps a deliveryman row whose own Id is also the foreign key to Contact, so each deliveryman
 * shares its key with one Contact.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("ENTREGADOR")]
public class Deliveryman
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    [Column("IDENTIFICADORAPP")]
    [StringLength(36)]
    public string? AppIdentifier { get; set; }

    [ForeignKey("Id")]
    public virtual Contact? Contact { get; set; }
}
