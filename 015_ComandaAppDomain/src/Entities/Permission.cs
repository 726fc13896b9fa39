/*
 * Maps a PERMISSAO row: a resource name of up to 50 characters, a one-character type and a
 * description, all defaulting to empty strings. It also lists the accesses that reference the
 * permission.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("PERMISSAO")]
public class Permission
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    [Column("RECURSO")]
    [StringLength(50)]
    public string Resource { get; set; } = string.Empty;

    [Column("TIPO")]
    [StringLength(1)]
    public string Type { get; set; } = string.Empty;

    [Column("DESCRICAO")]
    [StringLength(255)]
    public string Description { get; set; } = string.Empty;

    public virtual ICollection<Access> Accesses { get; set; } = new HashSet<Access>();
}
