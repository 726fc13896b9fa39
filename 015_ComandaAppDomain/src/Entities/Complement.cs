/*
 * Maps a complement in COMPLEMENTOS with a description of up to 40 characters and a decimal value,
 * and exposes its links through TagComplement rows.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("COMPLEMENTOS")]
public class Complement
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    [Column("DESCRICAO")]
    [StringLength(40)]
    public string Description { get; set; } = string.Empty;

    [Column("VALOR")]
    public decimal Value { get; set; }

    // Propriedades de Navegação
    public virtual ICollection<TagComplement> ProductDetailComplements { get; set; }

    /// <summary>
    /// ProductDetailComplements starts empty, so it is never null on a new complement.
    /// </summary>
    public Complement()
    {
        ProductDetailComplements = new HashSet<TagComplement>();
    }
}
