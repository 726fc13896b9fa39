/*
 * Maps ETIQUETAS: a tag with a description, a one-character type and an ordering value, linked to
 * products, observations and complements.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("ETIQUETAS")]
public class ProductTag
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }
    
    [Column("DESCRICAO")]
    [StringLength(50)]
    public string Description { get; set; } = string.Empty;
    
    /// <summary>
    /// A new tag takes "P" as its type, and StringLength(1) keeps the value to a single character.
    /// </summary>
    [Column("TIPO")]
    [StringLength(1)]
    public string Type { get; set; } = "P";
    
    [Column("DATADELETE")]
    public DateTime? DeleteDate { get; set; }
    
    /// <summary>
    /// Order is a plain short with no default, so it stays 0 until set.
    /// </summary>
    [Column("ORDEM")]
    public short Order { get; set; }
    
    [Column("VERSAOREG")]
    public short? VersionReg { get; set; }
    
    [Column("VERSAOSINC")]
    public short? VersionSync { get; set; }
    
    [Column("CODIGOGUID")]
    [StringLength(36)]
    public string CodeGuid { get; set; } = string.Empty;
    
    // Navigation properties
    public virtual ICollection<Product> Products { get; set; }
    public virtual ICollection<TagObservation> Observations { get; set; }
    public virtual ICollection<TagComplement> Complements { get; set; }
    
    /// <summary>
    /// All three collections start empty so a new tag can be linked before it is saved.
    /// </summary>
    public ProductTag()
    {
        Products = new HashSet<Product>();
        Observations = new HashSet<TagObservation>();
        Complements = new HashSet<TagComplement>();
    }
}
