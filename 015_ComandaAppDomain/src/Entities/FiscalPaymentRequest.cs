/*
 * Maps a fiscal payment request for an order at a POS, with a value, an ICMS value and optional
 * payment means. The Payments collection holds the Payment rows that refer back to the request.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("SOLICPAGAMENTOFISCAL")]
public class FiscalPaymentRequest
{
    public FiscalPaymentRequest() => Payments = new HashSet<Payment>();

    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    [Column("DATAHORA")]
    public DateTime DateTime { get; set; }

    [Column("CODPEDIDO")]
    public int OrderId { get; set; }

    [Column("CODPOS")]
    public int PosId { get; set; }

    [Column("VALOR")]
    public decimal Value { get; set; }

    [Column("VALORICMS")]
    public decimal IcmsValue { get; set; }

    /// <summary>
    /// PaymentId, LocalPaymentId and FiscalResponseId are plain ids with no navigation, so their
    /// related rows are not reached through this entity.
    /// </summary>
    [Column("IDPAGAMENTO")]
    public int? PaymentId { get; set; }

    [Column("IDPAGAMENTOLOCAL")]
    public int? LocalPaymentId { get; set; }

    [Column("IDRESPOSTAFISCAL")]
    public int? FiscalResponseId { get; set; }

    [Column("CODMEIOPAGAMENTO")]
    public short? PaymentMeansId { get; set; }

    [Column("OBSERVACAO")]
    [StringLength(255)]
    public string? Observation { get; set; }

    /// <summary>
    /// OrderId is a non-null int, yet this navigation is nullable and stays null until loaded or
    /// set.
    /// </summary>
    [ForeignKey("OrderId")]
    public virtual Order? Order { get; set; }

    [ForeignKey("PosId")]
    public virtual Pos? Pos { get; set; }

    [ForeignKey("PaymentMeansId")]
    public virtual PaymentMeans? PaymentMeans { get; set; }
    public virtual ICollection<Payment> Payments { get; set; }
}
