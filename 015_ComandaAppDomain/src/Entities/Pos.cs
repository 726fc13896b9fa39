/*
 * Maps a POS terminal row with a serial number, a name and a required card credential. It lists
 * the payments and fiscal payment requests linked to the terminal.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("POS")]
public class Pos
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    [Column("NUMEROSERIE")]
    [StringLength(50)]
    public string SerialNumber { get; set; } = string.Empty;

    [Column("NOME")]
    [StringLength(100)]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// This key is non-nullable here, unlike the short? CardCredentialId on Payment and
    /// PaymentMethod, so every terminal names a credential.
    /// </summary>
    [Column("CODCREDENCIADORACARTAO")]
    public short CardCredentialId { get; set; }

    [Column("DATAINSERT")]
    public DateTime InsertDate { get; set; }

    [Column("DATAUPDATE")]
    public DateTime? UpdateDate { get; set; }

    [Column("DATADELETE")]
    public DateTime? DeleteDate { get; set; }

    [Column("CIENTEVINCULADOCNPJ")]
    public short CnpjLinkAware { get; set; }

    // Navigation
    [ForeignKey("CardCredentialId")]
    public virtual CardCredential CardCredential { get; set; } = null!;

    /// <summary>
    /// The inverse of Payment.Pos, filled from Payment.PosId.
    /// </summary>
    public virtual ICollection<Payment> Payments { get; set; } = new HashSet<Payment>();
    public virtual ICollection<FiscalPaymentRequest> FiscalPaymentRequests { get; set; } = new HashSet<FiscalPaymentRequest>();
}
