/*
 * Maps a PAGAMENTOS row: an amount paid with one payment method. The row is optionally tied to an
 * order, contact, cash register, current account, card operator, POS, station and card credential.
 * Each navigation property names its key property through [ForeignKey]. Card, fiscal and TEF
 * details are kept as plain nullable columns. The three collections hold the order items, current
 * accounts and partial payments that point back to this payment.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("PAGAMENTOS")]
public class Payment
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    [Column("CODIGOPEDIDO")]
    public int? OrderId { get; set; }

    /// <summary>
    /// Besides AccountCategoryId, this is the only non-nullable link. It matches the PaymentMethod
    /// navigation, which starts as null! and has to be set or loaded before use.
    /// </summary>
    [Column("CODIGOFORMAPAGAMENTO")]
    public int PaymentMethodId { get; set; }

    [Column("VALOR")]
    public decimal? Value { get; set; }

    [Column("DATAPAGAMENTO")]
    public DateTime? PaymentDate { get; set; }

    [Column("CODIGOCONTATO")]
    public int? ContactId { get; set; }

    [Column("CODIGOCAIXA")]
    public int? CashRegisterId { get; set; }

    [Column("CODIGOCONTACORRENTE")]
    public int? CurrentAccountId { get; set; }

    /// <summary>
    /// A new Payment carries category key 1 unless the caller sets it, so this non-nullable key is
    /// never left at the int default 0. The AccountCategory navigation itself stays nullable.
    /// </summary>
    [Column("CODIGOCATEGORIACONTAS")]
    public int AccountCategoryId { get; set; } = 1;

    [Column("OPERADORACARTAO")]
    public short? CardOperatorId { get; set; }

    [Column("DATADELETE")]
    public DateTime? DeleteDate { get; set; }

    [Column("DATACREDITO")]
    public DateTime? CreditDate { get; set; }

    /// <summary>
    /// This value is non-nullable, so it reads as 0 when never assigned. Value and ChangeAmount, by
    /// contrast, stay null until set.
    /// </summary>
    [Column("PERCENTUALTAXA")]
    public decimal FeePercentage { get; set; }

    [Column("CODSOLICPAGAMENTOFISCAL")]
    public int? FiscalPaymentRequestId { get; set; }

    [Column("NSUTRANSACAO")]
    public long? TransactionNsu { get; set; }

    [Column("NROPARCELA")]
    public short? InstallmentNumber { get; set; }

    [Column("VERSAOREG")]
    public short? VersionReg { get; set; }

    [Column("VERSAOSINC")]
    public short? VersionSync { get; set; }

    [Column("CODTEFTRANPAYGO")]
    public long? TefTransactionPaygoId { get; set; }

    [Column("VALORTROCO")]
    public decimal? ChangeAmount { get; set; }

    [Column("CODIGOPOS")]
    public int? PosId { get; set; }

    [Column("CODIGOESTACAO")]
    public short? StationId { get; set; }

    /// <summary>
    /// StringLength caps the value for validation, and EF Core uses it as the column's maximum
    /// length.
    /// </summary>
    [Column("BANDEIRAMFE")]
    [StringLength(10)]
    public string? CardBrandMfe { get; set; }

    [Column("NUMEROAUTORIZACAOCARTAO")]
    [StringLength(50)]
    public string? CardAuthorizationNumber { get; set; }

    [Column("OBSERVACAO")]
    [StringLength(255)]
    public string? Observation { get; set; }

    [Column("ADQUIRENTEMFE")]
    [StringLength(255)]
    public string? AcquirerMfe { get; set; }

    /// <summary>
    /// A one-character flag stored as a string, unlike the char flags on Product.
    /// </summary>
    [Column("PREPAGO")]
    [StringLength(1)]
    public string? Prepaid { get; set; }

    [Column("CODSOLICPAGAMENTO")]
    public int? PaymentRequestId { get; set; }

    [Column("CODIGOCREDENCIADORACARTAO")]
    public short? CardCredentialId { get; set; }

    [Column("INTEGRADOAUTOMACAO")]
    public short? PaymentIntegration { get; set; }

    // Navigation properties
    [ForeignKey("OrderId")]
    public virtual Order? Order { get; set; }

    [ForeignKey("PaymentMethodId")]
    public virtual PaymentMethod PaymentMethod { get; set; } = null!;

    [ForeignKey("ContactId")]
    public virtual Contact? Contact { get; set; }

    [ForeignKey("CashRegisterId")]
    public virtual CashRegister? CashRegister { get; set; }

    [ForeignKey("CurrentAccountId")]
    public virtual CurrentAccount? CurrentAccount { get; set; }

    [ForeignKey("CardOperatorId")]
    public virtual CardOperator? CardOperator { get; set; }

    [ForeignKey("AccountCategoryId")]
    public virtual AccountCategory? AccountCategory { get; set; }

    [ForeignKey("PosId")]
    public virtual Pos? Pos { get; set; }

    [ForeignKey("StationId")]
    public virtual Station? Station { get; set; }

    [ForeignKey("CardCredentialId")]
    public virtual CardCredential? CardCredential { get; set; }

    /// <summary>
    /// The collections start as empty HashSets, so items can be added to a new Payment without a
    /// null check.
    /// </summary>
    public virtual ICollection<OrderItem> OrderItems { get; set; } = new HashSet<OrderItem>();
    public virtual ICollection<CurrentAccount> CurrentAccounts { get; set; } = new HashSet<CurrentAccount>();
    /// <summary>
    /// The inverse of PartialPayment.Payment, matched through PartialPayment.PaymentId.
    /// </summary>
    public virtual ICollection<PartialPayment> PartialPayments { get; set; } = new HashSet<PartialPayment>();
}
