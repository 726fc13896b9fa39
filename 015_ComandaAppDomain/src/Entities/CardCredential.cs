/*
 * Maps a row of CREDENCIADORACARTAO keyed by a short id, holding identifiers, a request key and a
 * name. It exposes the payment methods, payments, expected payments, POS entries and ConfigNfce
 * rows that reference it. The constructor prepares all five collections as empty sets.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("CREDENCIADORACARTAO")]
public class CardCredential
{
    [Key]
    [Column("CODIGO")]
    public short Id { get; set; }

    /// <summary>
    /// New instances get 999 here unless a value is assigned, so an unset FiscalCode is saved as
    /// 999 rather than 0.
    /// </summary>
    [Column("CODIGOFISCAL")]
    public short FiscalCode { get; set; } = 999;

    [Column("CNPJ")]
    [StringLength(14)]
    public string? Cnpj { get; set; }

    [Column("CODIGOESTABELECIMENTO")]
    [StringLength(60)]
    public string? EstablishmentCode { get; set; }

    /// <summary>
    /// Cnpj allows up to 14 characters and Cnpj0 allows up to 18, so the two columns can hold
    /// values of different lengths.
    /// </summary>
    [Column("CNPJ0")]
    [StringLength(18)]
    public string? Cnpj0 { get; set; }

    [Column("CHAVEREQUISICAO")]
    [StringLength(36)]
    public string? RequestKey { get; set; }

    [Column("NOME")]
    [StringLength(255)]
    public string Name { get; set; } = string.Empty;

    [Column("SISTEMA")]
    [StringLength(1)]
    public string? System { get; set; }

    // Propriedades de Navegação
    public virtual ICollection<PaymentMethod> PaymentMethods { get; set; }
    public virtual ICollection<Payment> Payments { get; set; }
    public virtual ICollection<ExpectedPayment> ExpectedPayments { get; set; }
    public virtual ICollection<Pos> PointOfSales { get; set; }
    public virtual ICollection<ConfigNfce> ConfigNfces { get; set; }

    public CardCredential()
    {
        PaymentMethods = new HashSet<PaymentMethod>();
        Payments = new HashSet<Payment>();
        ExpectedPayments = new HashSet<ExpectedPayment>();
        PointOfSales = new HashSet<Pos>();
        ConfigNfces = new HashSet<ConfigNfce>();
    }
}
