/*
 * Maps an order row: opening and closing dates, totals, discounts, service fee, delivery amount,
 * fiscal values and flags. It links to contacts, a coupon, an origin and the creating user.
 * Dependent rows for delivery, digital menu data, delivery group, items, payments, expected
 * payments and tables hang off it through navigation properties. Most money totals are nullable
 * decimals, while DeliveryAmount, PeopleQuantity and OriginOrderId always hold a value.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("PEDIDOS")]
public partial class Order
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    [Column("CODIGOCOLABORADOR")]
    public int? CollaboratorId { get; set; }

    [Column("DATAABERTURA")]
    public DateTime OpeningDate { get; set; }

    [Column("DATAFECHAMENTO")]
    public DateTime? CloseDate { get; set; }

    [Column("NUMERO")]
    public int? Number { get; set; }

    /// <summary>
    /// These totals are nullable decimals, so reading them needs a null check; DeliveryAmount below
    /// is the money field that is never null.
    /// </summary>
    [Column("SUBTOTALPAGO")]
    public decimal? PaidSubtotal { get; set; }

    [Column("TOTALSERVICO")]
    public decimal? ServiceFeeTotal { get; set; }

    [Column("VALORTOTALITENS")]
    public decimal? ItemsTotal { get; set; }

    [Column("TOTALDESCONTO")]
    public decimal? DiscountTotal { get; set; }

    [Column("CODIGOCONTATOFIADO")]
    public int? CreditContactId { get; set; }

    [Column("VALORENTREGA")]
    public decimal DeliveryAmount { get; set; }

    [Column("CODIGOCONTATOCLIENTE")]
    public int? ClientContactId { get; set; }

    [Column("TIPODOCUMENTODESTINATARIO")]
    public short? RecipientDocumentTypeId { get; set; }

    [Column("NOTAEMITIDA")]
    public short? InvoiceIssued { get; set; }

    [Column("DATADELETE")]
    public DateTime? DeleteDate { get; set; }

    [Column("SENHA")]
    public int? Password { get; set; }

    [Column("QUANTIDADEPESSOAS")]
    public int PeopleQuantity { get; set; }

    /// <summary>
    /// Required and not nullable, so every stored order references an OrderOrigin row; a new
    /// instance holds 0 until it is set.
    /// </summary>
    [Column("CODIGOPEDIDOORIGEM")]
    public int OriginOrderId { get; set; }

    [Column("PERCENTUALDESCONTO")]
    public decimal? DiscountPercentage { get; set; }

    [Column("PERCENTUALTAXASERVICO")]
    public decimal? ServiceTaxPercentage { get; set; }

    [Column("TOTALACRESCIMO")]
    public decimal? AdditionalTotal { get; set; }

    [Column("VALORTROCO")]
    public decimal? ChangeAmount { get; set; }

    [Column("VERSAOREG")]
    public short? VersionReg { get; set; }

    [Column("VERSAOSINC")]
    public short? VersionSync { get; set; }

    [Column("CODIGOCUPOM")]
    public int? CouponId { get; set; }

    [Column("CODIGOUSUARIOCRIADOR")]
    public int? CreatorUserId { get; set; }

    [Column("VALORIVA")]
    public decimal? IvaValue { get; set; }

    [Column("VALORTOTAL")]
    public decimal? TotalValue { get; set; }

    [Column("TOTALDESCONTOICMSDESON")]
    public decimal? IcmsExemptionDiscountTotal { get; set; }

    /// <summary>
    /// Stored as a short, not a bool, so whatever number the column holds is kept as it is.
    /// </summary>
    [Column("ICMSDESONDIMINUIVALORNF")]
    public short IcmsExemptionLowersInvoiceValue { get; set; }

    [Column("NOME")]
    [StringLength(50)]
    public string? Name { get; set; }

    [Column("TAG")]
    [StringLength(4)]
    public string? Tag { get; set; }

    [Column("NUMERODOCUMENTODESTINATARIO")]
    [StringLength(20)]
    public string? RecipientDocumentNumber { get; set; }

    /// <summary>
    /// Both request flags are single chars with no initializer, so a new instance holds '\0' in
    /// each until assigned.
    /// </summary>
    [Column("CONTASOLICITADA")]
    [StringLength(1)]
    public char RequestedAccount { get; set; }

    [Column("IMPRESSAOSOLICITADA")]
    [StringLength(1)]
    public char RequestedPrinting { get; set; }

    [Column("MAQUINAIDFULL")]
    [StringLength(255)]
    public string? MachineIdFull { get; set; }

    /// <summary>
    /// Table the order is served at, apart from its number; null when no table applies.
    /// </summary>
    [Column("NUMEROMESA")]
    public short? TableNumber { get; set; }

    /// <summary>
    /// These are three separate Contact links, each through its own key, so one order can point to
    /// a different client, collaborator and credit contact.
    /// </summary>
    [ForeignKey("ClientContactId")]
    public virtual Contact? ClientContact { get; set; }

    [ForeignKey("CollaboratorId")]
    public virtual Contact? Collaborator { get; set; }

    [ForeignKey("CreditContactId")]
    public virtual Contact? CreditContact { get; set; }

    [ForeignKey("CouponId")]
    public virtual Coupon? Coupon { get; set; }

    /// <summary>
    /// null! because the origin is required; the value is still null on a new instance until it is
    /// assigned or loaded.
    /// </summary>
    [ForeignKey("OriginOrderId")]
    public virtual OrderOrigin OrderOrigin { get; set; } = null!;

    [ForeignKey("CreatorUserId")]
    public virtual User? CreatorUser { get; set; }

    /// <summary>
    /// These three have no ForeignKey attribute here. For DigitalMenuOrder the key sits on its
    /// side, where its OrderId is both key and foreign key.
    /// </summary>
    public virtual Delivery? Delivery { get; set; }
    public virtual DigitalMenuOrder? DigitalMenuOrder { get; set; }
    public virtual OrderDeliveryGroup? DeliveryGroup { get; set; }
    /// <summary>
    /// OrderItems and ExpectedPayments are nullable and not initialized, and Payments and
    /// OrderTables, though marked null!, also start null. So all four must be assigned on a new
    /// Order before anything is added to them.
    /// </summary>
    public virtual ICollection<OrderItem>? OrderItems { get; set; }
    public virtual ICollection<Payment> Payments { get; set; } = null!;
    public virtual ICollection<ExpectedPayment>? ExpectedPayments { get; set; }
    public virtual ICollection<OrderTable> OrderTables { get; set; } = null!;
}
