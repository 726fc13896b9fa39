using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

/// <summary>
/// Represents an access entity that links a user to a permission.
/// </summary>
/// <remarks>
/// This class maps to the "ACESSO" table in the database and contains information about
/// user access permissions, establishing the relationship between users and their
/// assigned permissions within the system.
/// </remarks>
[Table("ACESSO")]
public class Access
{
    /// <summary>
    /// Gets or sets the unique identifier for the access record.
    /// </summary>
    /// <value>
    /// An integer representing the primary key of the access entity, mapped to the 'CODIGO' column.
    /// </value>
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    /// <summary>
    /// Gets or sets the identifier of the user associated with this access permission.
    /// </summary>
    /// <value>
    /// An integer representing the unique identifier of the user that is granted access permission.
    /// </value>
    [Column("USUARIO")]
    public int UserId { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier of the permission associated with this access entry.
    /// </summary>
    /// <value>
    /// An integer representing the unique identifier of the permission.
    /// </value>
    [Column("PERMISSAO")]
    public int PermissionId { get; set; }

    /// <summary>
    /// Gets or sets the permission associated with this access entity.
    /// </summary>
    /// <remarks>
    /// This property represents the navigation property that defines the relationship
    /// between the access entity and its associated permission.
    /// </remarks>
    /// <value>
    /// The <see cref="Permission"/> instance that this access entity is linked to.
    /// </value>
    [ForeignKey("PermissionId")]
    public virtual Permission Permission { get; set; }

    /// <summary>
    /// Gets or sets the user associated with this access.
    /// </summary>
    /// <value>
    /// The <see cref="User"/> entity representing the user who has access to the system.
    /// </value>
    [ForeignKey("UserId")]
    public virtual User User { get; set; }
}
