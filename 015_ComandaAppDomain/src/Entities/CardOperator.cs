/*
 * Maps a card operator row in OPERADORACARTAO with a fiscal code, a name and a nullable delete
 * date. It lists the payments, expected payments and payment terms that refer to the operator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("OPERADORACARTAO")]
public class CardOperator
{
    [Key]
    [Column("CODIGO")]
    public short Id { get; set; }

    /// <summary>
    /// Unlike CardCredential.FiscalCode, this is an int with no initializer, so a new operator
    /// starts at 0.
    /// </summary>
    [Column("CODIGOFISCAL")]
    public int FiscalCode { get; set; }

    [Column("NOME")]
    [StringLength(255)]
    public string Name { get; set; } = string.Empty;

    [Column("DATADELETE")]
    public DateTime? DeleteDate { get; set; }

    [Column("VERSAOREG")]
    public short? VersionReg { get; set; }

    [Column("VERSAOSINC")]
    public short? VersionSync { get; set; }

    // Propriedades de Navegação
    public virtual ICollection<Payment> Payments { get; set; }
    public virtual ICollection<ExpectedPayment> ExpectedPayments { get; set; }
    public virtual ICollection<PaymentMethodTerm> PaymentTerms { get; set; }

    /// <summary>
    /// All three collections start empty, so code can add to them on a new operator without null
    /// checks.
    /// </summary>
    public CardOperator()
    {
        Payments = new HashSet<Payment>();
        ExpectedPayments = new HashSet<ExpectedPayment>();
        PaymentTerms = new HashSet<PaymentMethodTerm>();
    }
}
