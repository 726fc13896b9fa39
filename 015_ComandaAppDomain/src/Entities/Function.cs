/*
 * Maps a function row with a description, a scope and audit dates, plus the ContactFunction rows
 * that assign it to contacts.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("FUNCAO")]
public class Function
{
    public Function() => ContactFunctions = new HashSet<ContactFunction>();

    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    [Column("DATAINSERT")]
    public DateTime InsertDate { get; set; }

    [Column("DATAUPDATE")]
    public DateTime? UpdateDate { get; set; }

    [Column("DATADELETE")]
    public DateTime? DeleteDate { get; set; }

    /// <summary>
    /// Description and Scope default to an empty string, so a new instance never holds null in
    /// either; they are limited to 50 and 20 characters.
    /// </summary>
    [Column("DESCRICAO")]
    [StringLength(50)]
    public string Description { get; set; } = string.Empty;

    [Column("ESCOPO")]
    [StringLength(20)]
    public string Scope { get; set; } = string.Empty;
    public virtual ICollection<ContactFunction> ContactFunctions { get; set; }
}
