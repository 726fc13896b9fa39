/*
 * Maps one line of an order for Entity Framework: the product, quantity and prices, who made and
 * delivered it and when, and links to the payment, parent and origin items and child records. The
 * constructor fills every collection navigation with an empty HashSet, so callers can add
 * children, transfers, promotions, sheets, partial payments and stock movements to a new item
 * before it is saved. Two computed columns are read from the database and never written.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("ITENSPEDIDO")]
public partial class OrderItem
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    [Column("CODIGOPEDIDO")]
    public int? OrderId { get; set; }

    [Column("CODIGOPRODUTO")]
    public int? ProductId { get; set; }

    /// <summary>
    /// Quantity and UnitValue are nullable, so any total built from them has to handle a missing
    /// value. TotalValue below is not nullable and starts at 0 on a new item.
    /// </summary>
    [Column("QUANTIDADE")]
    public decimal? Quantity { get; set; }

    [Column("VALORUNITARIO")]
    public decimal? UnitValue { get; set; }

    [Column("PRECOCUSTO")]
    public decimal CostPrice { get; set; }

    /// <summary>
    /// Starts as an empty string rather than null. The validation and the column mapping both use
    /// the length limit of 1024.
    /// </summary>
    [Column("DETALHES")]
    [StringLength(1024)]
    public string Details { get; set; } = string.Empty;

    [Column("CODIGOCOLABORADOR")]
    public int? CollaboratorId { get; set; }

    [Column("DATAHORACADASTRO")]
    public DateTime? RegistrationDateTime { get; set; }

    [Column("DATADELETE")]
    public DateTime? DeleteDate { get; set; }

    [Column("DATAHORAPRODUZIDO")]
    public DateTime? ProducedDateTime { get; set; }

    [Column("DATAHORAENTREGUE")]
    public DateTime? DeliveredDateTime { get; set; }

    [Column("CODIGOPAGAMENTO")]
    public int? PaymentId { get; set; }

    [Column("CODIGOPRODUTODETALHE")]
    public int? ProductDetailId { get; set; }

    /// <summary>
    /// Points at another OrderItem in the same table and is the foreign key behind the Parent
    /// navigation.
    /// </summary>
    [Column("CODIGOPAI")]
    public int? ParentId { get; set; }

    [Column("CODIGOITEMPEDIDOTIPO")]
    public int? OrderItemTypeId { get; set; }

    [Column("VALORGORJETA")]
    public decimal? TipValue { get; set; }

    [Column("VALORGORJETAEXCEDENTE")]
    public decimal? ExcessTipValue { get; set; }

    [Column("VALOROUTRO")]
    public decimal? OtherValue { get; set; }

    [Column("VALORDESCONTO")]
    public decimal? DiscountValue { get; set; }

    /// <summary>
    /// One-character flag that a new item sets to 'N'.
    /// </summary>
    [Column("JUNCAOMESA")]
    [StringLength(1)]
    public char TableJunction { get; set; } = 'N';

    /// <summary>
    /// Marked Computed, so Entity Framework leaves this column and the production-time column out
    /// of inserts and updates and reads the database's values back after saving. Setting them in
    /// code does not change the stored row.
    /// </summary>
    [Column("TEMPOENTREGAMINUTOS")]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public int? DeliveryTimeMinutes { get; set; }

    [Column("TEMPOPRODUCAOMINUTOS")]
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public int? ProductionTimeMinutes { get; set; }

    [Column("IMPRESSOFICHACONSUMO")]
    [StringLength(1)]
    public char PrintedConsumptionForm { get; set; } = 'N';

    [Column("CODIGOCOLABORADORPRODUZIDO")]
    public int? ProducingCollaboratorId { get; set; }

    [Column("CODIGOCOLABORADORENTREGUE")]
    public int? DeliveringCollaboratorId { get; set; }

    [Column("VERSAOREG")]
    public short? VersionReg { get; set; }

    [Column("VERSAOSINC")]
    public short? VersionSync { get; set; }

    [Column("VALORITEM")]
    public decimal? ItemValue { get; set; }

    [Column("VALORCOMPLEMENTO")]
    public decimal? ComplementValue { get; set; }

    [Column("VALORFILHO")]
    public decimal? ChildValue { get; set; }

    [Column("VALORTOTAL")]
    public decimal TotalValue { get; set; }

    [Column("CODIGOITEMORIGEM")]
    public int? OriginItemId { get; set; }

    [Column("VALORICMSDESON")]
    public decimal? IcmsExemptionValue { get; set; }

    [Column("ICMSDESONDESCNF")]
    public short? IcmsExemptionLowersInvoice { get; set; }

    /// <summary>
    /// Defaults to 1, so a new item refers to the OrderOrigin row with Id 1 unless the caller sets
    /// another origin. The property is non-nullable, so this relationship is required.
    /// </summary>
    [Column("CODIGOPEDIDOORIGEM")]
    public int OrderOriginId { get; set; } = 1;

    [Column("NOMEPRODUTO")]
    [StringLength(255)]
    public string? ProductName { get; set; }

    [Column("IMPRESSO")]
    [StringLength(1)]
    public char Printed { get; set; }

    // Navigation properties
    [ForeignKey("OrderId")]
    public virtual Order Order { get; set; }

    [ForeignKey("ProductId")]
    public virtual Product Product { get; set; }

    [ForeignKey("CollaboratorId")]
    public virtual Contact Collaborator { get; set; }

    [ForeignKey("PaymentId")]
    public virtual Payment Payment { get; set; }

    [ForeignKey("ProductDetailId")]
    public virtual ProductDetail ProductDetail { get; set; }

    /// <summary>
    /// ParentId and OriginItemId both point back into this table. Each navigation names its own
    /// foreign key, so the two self-references stay separate.
    /// </summary>
    [ForeignKey("ParentId")]
    public virtual OrderItem Parent { get; set; }

    [ForeignKey("OrderItemTypeId")]
    public virtual OrderItemType OrderItemType { get; set; }

    [ForeignKey("ProducingCollaboratorId")]
    public virtual Contact ProducingCollaborator { get; set; }

    [ForeignKey("DeliveringCollaboratorId")]
    public virtual Contact DeliveringCollaborator { get; set; }

    [ForeignKey("OriginItemId")]
    public virtual OrderItem OriginItem { get; set; }

    [ForeignKey("OrderOriginId")]
    public virtual OrderOrigin OrderOrigin { get; set; }

    // Collections
    public virtual ICollection<OrderItem> ChildItems { get; set; }

    public virtual ICollection<OrderItemTransfer> Transfers { get; set; }

    public virtual ICollection<OrderItemPromotion> Promotions { get; set; }

    public virtual ICollection<OrderItemSheet> OrderItemSheets { get; set; }

    public virtual ICollection<PartialPayment> PartialPayments { get; set; }

    public virtual ICollection<StockMovement> StockMovements { get; set; }

    // Single navigation properties
    public virtual OrderItemFiscal Fiscal { get; set; }

    public virtual OrderItemWizardOption WizardOption { get; set; }

    /// <summary>
    /// Creates empty sets for the six collection navigations. Fiscal, WizardOption and the
    /// reference navigations stay null until they are set or loaded.
    /// </summary>
    public OrderItem()
    {
        ChildItems = new HashSet<OrderItem>();
        Transfers = new HashSet<OrderItemTransfer>();
        Promotions = new HashSet<OrderItemPromotion>();
        PartialPayments = new HashSet<PartialPayment>();
        StockMovements = new HashSet<StockMovement>();
        OrderItemSheets = new HashSet<OrderItemSheet>();
    }
}
