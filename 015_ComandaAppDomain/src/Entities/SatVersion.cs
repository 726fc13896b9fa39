/*
 * Maps VERSAOSAT: an int key, a version string of up to 10 characters, and the ConfigNfce rows
 * that reference it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("VERSAOSAT")]
public class SatVersion
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }
    
    /// <summary>
    /// No initializer, so Version is null on a new instance until set.
    /// </summary>
    [Column("VERSAO")]
    [StringLength(10)]
    public string Version { get; set; }
    
    // Navigation properties
    public virtual ICollection<ConfigNfce> ConfigNfces { get; set; }

    public SatVersion()
    {
        // Initialize navigation properties to avoid null references
        ConfigNfces = new HashSet<ConfigNfce>();
    }

}
