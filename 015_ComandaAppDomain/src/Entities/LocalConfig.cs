/*
 * Maps per-machine print settings keyed by a machine id string, with an optional kitchen link and
 * printer, font and flag values. Most properties carry initializers, so a new instance starts with
 * defaults rather than nulls.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("CONFIGLOCAL")]
public class LocalConfig
{
    [Key]
    [Column("MAQUINAID")]
    [StringLength(253)]
    public string MachineId { get; set; } = string.Empty;

    [Column("COLUNASIMPRESSAO")]
    public int PrintingColumns { get; set; }

    [Column("CODIGOCOZINHA")]
    public int? KitchenId { get; set; }

    /// <summary>
    /// Defaults to 2 on a new instance and is stored as a plain int count.
    /// </summary>
    [Column("QUEBRALINHAFINAL")]
    public int FinalLineBreak { get; set; } = 2;

    /// <summary>
    /// These are nullable types with empty-string defaults. A new instance holds "", but a row read
    /// with null columns holds null, so callers should handle both.
    /// </summary>
    [Column("PORTA")]
    [StringLength(30)]
    public string? Port { get; set; } = string.Empty;

    [Column("IP")]
    [StringLength(30)]
    public string? IpAddress { get; set; } = string.Empty;

    [Column("FONTE")]
    [StringLength(30)]
    public string Font { get; set; } = "Lucida Console";

    [Column("PORTABINA")]
    [StringLength(30)]
    public string BinaPort { get; set; } = string.Empty;

    [Column("IMPRESSORA")]
    [StringLength(50)]
    public string? Printer { get; set; } = string.Empty;

    [Column("TAMANHOFONTE")]
    [StringLength(5)]
    public string? FontSize { get; set; } = string.Empty;

    /// <summary>
    /// Stored as a single char and defaults to 'S', while UseNewReceipt and TextOnly default to
    /// 'N'.
    /// </summary>
    [Column("AUTOIMPRIMIRCOZINHA")]
    [StringLength(1)]
    public char AutoPrintKitchen { get; set; } = 'S';

    /// <summary>
    /// Has no initializer, so a new instance holds '\0' until it is set.
    /// </summary>
    [Column("FECHARAOIMPRIMIR")]
    [StringLength(1)]
    public char CloseAfterPrinting { get; set; }

    [Column("USARNOVOCUPOM")]
    [StringLength(1)]
    public char UseNewReceipt { get; set; } = 'N';

    [Column("SOMENTETEXTO")]
    [StringLength(1)]
    public char TextOnly { get; set; } = 'N';

    [ForeignKey("KitchenId")]
    public virtual Kitchen? Kitchen { get; set; }
}
