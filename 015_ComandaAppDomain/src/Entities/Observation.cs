/*
 * Maps an observation text of up to 40 characters and the TagObservation rows that link it to
 * tags.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("OBSERVACOES")]
public class Observation
{
    /// <summary>
    /// Starting the collection empty lets a new observation take links without a null check.
    /// </summary>
    public Observation() => TagObservations = new HashSet<TagObservation>();

    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    [Column("DESCRICAO")]
    [StringLength(40)]
    public string Description { get; set; } = string.Empty;
    public virtual ICollection<TagObservation> TagObservations { get; set; }
}
