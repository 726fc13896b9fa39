/*
 * Holds the tax figures of one order item for Entity Framework. These are the quantity, unit,
 * gross and net values and the apportioned additions, discounts and delivery fee. For ICMS,
 * ICMS-ST, PIS, COFINS, FCP and IVA the row also keeps the base, rate and resulting value,
 * together with the tax situation codes. The row shares its primary key with the order item, so
 * each item has at most one fiscal row. The class only stores these figures; nothing here computes
 * or checks them.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("ITEMPEDIDOFISCAL")]
public class OrderItemFiscal
{
    /// <summary>
    /// Id is both the key and the foreign key to OrderItem through the navigation at the end, so it
    /// must equal the Id of an existing item.
    /// </summary>
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    /// <summary>
    /// These four amounts are not nullable and start at 0 on a new instance. The tax fields below
    /// are nullable, so an unset tax figure is stored as NULL rather than zero.
    /// </summary>
    [Column("QUANTIDADE")]
    public decimal Quantity { get; set; }

    [Column("VALORUNITARIO")]
    public decimal UnitValue { get; set; }

    [Column("VALORBRUTO")]
    public decimal GrossValue { get; set; }

    [Column("VALORLIQUIDO")]
    public decimal NetValue { get; set; }

    [Column("VALORRATEIOACRESCIMO")]
    public decimal? AdditionApportionmentValue { get; set; }

    [Column("VALORRATEIODESCONTO")]
    public decimal? DiscountApportionmentValue { get; set; }

    /// <summary>
    /// The modality is kept as a short code. The reduction percentage, base, percentage and value
    /// that follow make up the ICMS group, and the later tax groups repeat this base, rate and
    /// value pattern.
    /// </summary>
    [Column("ICMSMODBASECALC")]
    public short? IcmsBaseCalcModality { get; set; }

    [Column("ICMSPERCREDUCBASECALC")]
    public decimal? IcmsBaseCalcReductionPercentage { get; set; }

    [Column("ICMSVALBASECALC")]
    public decimal? IcmsBaseCalcValue { get; set; }

    [Column("ICMSPERC")]
    public decimal? IcmsPercentage { get; set; }

    [Column("ICMSVAL")]
    public decimal? IcmsValue { get; set; }

    [Column("PISVALBASECALC")]
    public decimal? PisBaseCalcValue { get; set; }

    [Column("PISPERC")]
    public decimal? PisPercentage { get; set; }

    /// <summary>
    /// Next to the value base, PIS and COFINS each carry a quantity base and a rate value, so
    /// either kind of base can be recorded.
    /// </summary>
    [Column("PISQTDBASECALC")]
    public decimal? PisBaseCalcQuantity { get; set; }

    [Column("PISVALALIQ")]
    public decimal? PisRateValue { get; set; }

    [Column("PISVAL")]
    public decimal? PisValue { get; set; }

    [Column("COFINSVALBASECALC")]
    public decimal? CofinsBaseCalcValue { get; set; }

    [Column("COFINSPERC")]
    public decimal? CofinsPercentage { get; set; }

    [Column("COFINSQTDBASECALC")]
    public decimal? CofinsBaseCalcQuantity { get; set; }

    [Column("COFINSVALALIQ")]
    public decimal? CofinsRateValue { get; set; }

    [Column("COFINSVAL")]
    public decimal? CofinsValue { get; set; }

    [Column("ICMSPERCFCP")]
    public decimal? IcmsFcpPercentage { get; set; }

    [Column("ICMSVALFCP")]
    public decimal? IcmsFcpValue { get; set; }

    [Column("ICMSSTMODBASECALC")]
    public short? IcmsStBaseCalcModality { get; set; }

    [Column("ICMSSTPERCMVA")]
    public decimal? IcmsStMvaPercentage { get; set; }

    [Column("ICMSSTPERCREDUBC")]
    public decimal? IcmsStBaseCalcReductionPercentage { get; set; }

    [Column("ICMSSTVALBC")]
    public decimal? IcmsStBaseCalcValue { get; set; }

    [Column("ICMSSTPERC")]
    public decimal? IcmsStPercentage { get; set; }

    [Column("ICMSSTVAL")]
    public decimal? IcmsStValue { get; set; }

    [Column("ICMSSTPERCFCP")]
    public decimal? IcmsStFcpPercentage { get; set; }

    [Column("ICMSSTVALFCP")]
    public decimal? IcmsStFcpValue { get; set; }

    [Column("ICMSSTRETVALBC")]
    public decimal? IcmsStRetBaseCalcValue { get; set; }

    [Column("ICMSSTALIQSUPCONSUMIDOR")]
    public decimal? IcmsStConsumerSupplyRate { get; set; }

    [Column("ICMSSTVALPROPRIOSUB")]
    public decimal? IcmsStOwnSubstituteValue { get; set; }

    [Column("ICMSSTRETVAL")]
    public decimal? IcmsStRetValue { get; set; }

    [Column("ICMSSTRETVALBCFCP")]
    public decimal? IcmsStRetFcpBaseCalcValue { get; set; }

    [Column("ICMSSTRETPERCFCP")]
    public decimal? IcmsStRetFcpPercentage { get; set; }

    [Column("ICMSSTRETVALFCP")]
    public decimal? IcmsStRetFcpValue { get; set; }

    [Column("ICMSDESONERADOMOTIVO")]
    public short? IcmsExemptionReason { get; set; }

    [Column("ICMSDESONERADOVAL")]
    public decimal? IcmsExemptionValue { get; set; }

    [Column("ICMSSNPERCCREDITO")]
    public decimal? IcmsSnCreditPercentage { get; set; }

    [Column("ICMSSNVALCREDITO")]
    public decimal? IcmsSnCreditValue { get; set; }

    [Column("ICMSEFETPERCREDUBC")]
    public decimal? IcmsEffectiveBaseCalcReductionPercentage { get; set; }

    [Column("ICMSEFETVALBC")]
    public decimal? IcmsEffectiveBaseCalcValue { get; set; }

    [Column("ICMSEFETPERC")]
    public decimal? IcmsEffectivePercentage { get; set; }

    [Column("ICMSEFETVAL")]
    public decimal? IcmsEffectiveValue { get; set; }

    [Column("VALORRATEIOTAXAENTREGA")]
    public decimal? DeliveryFeeApportionmentValue { get; set; }

    [Column("IVAPERCENCUAL")]
    public decimal? IvaPercentage { get; set; }

    [Column("IVAVALOR")]
    public decimal? IvaValue { get; set; }

    [Column("ICMSDESONVALDESCNF")]
    public decimal? IcmsExemptionDiscountInvoiceValue { get; set; }

    /// <summary>
    /// Tax situation codes are strings of at most 2 characters for PIS and COFINS and 3 for ICMS,
    /// and they may be null.
    /// </summary>
    [Column("PISSITTRIBUTARIA")]
    [StringLength(2)]
    public string? PisTaxSituation { get; set; }

    [Column("COFINSSITTRIBUTARIA")]
    [StringLength(2)]
    public string? CofinsTaxSituation { get; set; }

    [Column("ICMSSITTRIBUTARIA")]
    [StringLength(3)]
    public string? IcmsTaxSituation { get; set; }

    // Navigation property
    [ForeignKey("Id")]
    public virtual OrderItem OrderItem { get; set; }
}
