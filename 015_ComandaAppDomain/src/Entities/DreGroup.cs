/*
 * Maps a group with a short key, an optional sort position and a description, holding the
 * AccountCategory rows that refer to it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("GRUPODRE")]
public class DreGroup
{
    public DreGroup() => AccountCategories = new HashSet<AccountCategory>();

    [Key]
    [Column("CODIGO")]
    public short Id { get; set; }

    /// <summary>
    /// This property named Order is a short sort value and has nothing to do with the Order entity.
    /// </summary>
    [Column("ORDEM")]
    public short? Order { get; set; }

    [Column("DESCRICAO")]
    [StringLength(50)]
    public string? Description { get; set; }
    public virtual ICollection<AccountCategory> AccountCategories { get; set; }
}
