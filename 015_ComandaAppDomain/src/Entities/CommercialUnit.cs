/*
 * Maps a unit in UNIDADECOMERCIALIZACAO with a short id, an acronym of up to five characters and a
 * description, and lists the products that use it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("UNIDADECOMERCIALIZACAO")]
public class CommercialUnit
{

    [Key]
    [Column("CODIGO")]
    public short Id { get; set; }

    [Column("SIGLA")]
    [StringLength(5)]
    public string Acronym { get; set; } = string.Empty;

    [Column("DESCRICAO")]
    [StringLength(255)]
    public string Description { get; set; } = string.Empty;

    // Propriedades de Navegação
    public virtual ICollection<Product> Products { get; set; }

    /// <summary>
    /// Products starts empty, so a new unit has a non-null collection.
    /// </summary>
    public CommercialUnit()
    {
        Products = new HashSet<Product>();
    }
}
