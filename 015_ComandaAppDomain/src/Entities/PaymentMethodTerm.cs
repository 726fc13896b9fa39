/*
 * Maps a FORMAPAGAMENTOPRAZO row that pairs a payment method with a card operator and gives a day
 * term and a fee percentage. Both navigations are required.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("FORMAPAGAMENTOPRAZO")]
public class PaymentMethodTerm
{
    /// <summary>
    /// No property carries [Key], and none is named Id or PaymentMethodTermId, so EF Core's naming
    /// conventions alone find no key here.
    /// </summary>
    [Column("CODIGOFORMAPAGAMENTO")]
    public int PaymentMethodId { get; set; }

    [Column("CODIGOOPERADORACARTAO")]
    public short CardOperatorId { get; set; }

    [Column("PRAZODIAS")]
    public int DaysTerm { get; set; }

    [Column("PERCENTUALTAXA")]
    public decimal FeePercentage { get; set; }

    [Column("DATAINSERT")]
    public DateTime InsertDate { get; set; }

    [Column("DATAUPDATE")]
    public DateTime? UpdateDate { get; set; }

    [Column("DATADELETE")]
    public DateTime? DeleteDate { get; set; }

    // Navigation
    [ForeignKey("PaymentMethodId")]
    public virtual PaymentMethod PaymentMethod { get; set; } = null!;

    [ForeignKey("CardOperatorId")]
    public virtual CardOperator CardOperator { get; set; } = null!;
}
