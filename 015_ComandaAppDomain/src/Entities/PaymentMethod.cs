/*
 * Maps a FORMASPAGAMENTO row describing a payment method. It has an optional card credential and
 * collects the payments, expected payments and term rows that reference it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("FORMASPAGAMENTO")]
public class PaymentMethod
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    /// <summary>
    /// Active defaults to 1 on a new instance, while Online defaults to 0. Both are stored as short
    /// rather than bool.
    /// </summary>
    [Column("ATIVO")]
    public short Active { get; set; } = 1;

    [Column("DESCRICAO")]
    [StringLength(255)]
    public string Description { get; set; } = string.Empty;

    [Column("CODIGOFISCAL")]
    public int FiscalCode { get; set; }

    [Column("DATADELETE")]
    public DateTime? DeleteDate { get; set; }

    [Column("ONLINE")]
    public short Online { get; set; }

    [Column("VERSAOREG")]
    public short? VersionReg { get; set; }

    [Column("VERSAOSINC")]
    public short? VersionSync { get; set; }

    /// <summary>
    /// Inside this class the simple name System binds to this property. New members that use
    /// framework types therefore need global::System.
    /// </summary>
    [Column("SISTEMA")]
    public short? System { get; set; }

    [Column("CODIGOCREDENCIADORACARTAO")]
    public short? CardCredentialId { get; set; }

    // Navigation
    [ForeignKey("CardCredentialId")]
    public virtual CardCredential? CardCredential { get; set; }

    public virtual ICollection<Payment> Payments { get; set; } = new HashSet<Payment>();
    public virtual ICollection<ExpectedPayment> ExpectedPayments { get; set; } = new HashSet<ExpectedPayment>();
    public virtual ICollection<PaymentMethodTerm> PaymentTerms { get; set; } = new HashSet<PaymentMethodTerm>();
}
