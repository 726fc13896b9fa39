/*
 * Maps a kitchen row with its port, IP address, printer and description. It also holds the Product
 * rows and the LocalConfig machines that point to it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("COZINHAS")]
public class Kitchen
{
    public Kitchen()
    {
        // Both collections start empty so products and configs can be added to a new kitchen
        // without null checks.
        Products = new HashSet<Product>();
        LocalConfigs = new HashSet<LocalConfig>();
    }

    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    /// <summary>
    /// Port and IpAddress are text of up to 30 characters and default to empty, not null.
    /// </summary>
    [Column("PORTA")]
    [StringLength(30)]
    public string Port { get; set; } = string.Empty;

    [Column("IP")]
    [StringLength(30)]
    public string IpAddress { get; set; } = string.Empty;

    [Column("DESCRICAO")]
    [StringLength(50)]
    public string Description { get; set; } = string.Empty;

    [Column("IMPRESSORA")]
    [StringLength(50)]
    public string Printer { get; set; } = string.Empty;

    [Column("VERSAOREG")]
    public short? VersionReg { get; set; }

    [Column("VERSAOSINC")]
    public short? VersionSync { get; set; }
    public virtual ICollection<Product> Products { get; set; }
    public virtual ICollection<LocalConfig> LocalConfigs { get; set; }
}
