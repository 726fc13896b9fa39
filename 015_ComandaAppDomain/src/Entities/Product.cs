/*
 * Maps a PRODUTOS row holding one product's pricing, stock counts, kitchen routing, menu
 * visibility flags and tax settings. It has optional links to a tag, kitchen, product type,
 * production indicator and commercial unit, and it lists the product's details. Flag-like settings
 * are a mix of char properties with defaults and plain short properties. Tax rates are nullable
 * decimals, so an unset rate stays distinct from zero.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("PRODUTOS")]
public class Product
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    /// <summary>
    /// TagId is non-nullable while the Tag navigation is nullable. A new product therefore holds
    /// key 0 until a tag is assigned.
    /// </summary>
    [Column("CODIGOETIQUETA")]
    public int TagId { get; set; }

    [Column("NOME")]
    [StringLength(100)]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// SalePrice is required but CostPrice is nullable, so any code that compares the two must
    /// handle a null cost.
    /// </summary>
    [Column("PRECOVENDA")]
    public decimal SalePrice { get; set; }

    [Column("ESTOQUEMINIMO")]
    public int MinimumStock { get; set; }

    /// <summary>
    /// These are plain ints and this class keeps no bound on them. CurrentStock can fall below
    /// MinimumStock, or below zero, without any check here.
    /// </summary>
    [Column("ESTOQUEATUAL")]
    public int CurrentStock { get; set; }

    /// <summary>
    /// A char that defaults to 'N'. StringLength(1) records the one-character column width.
    /// </summary>
    [Column("ITEMPORKG")]
    [StringLength(1)]
    public char BySizeOrWeight { get; set; } = 'N';

    [Column("PRECOCUSTO")]
    public decimal? CostPrice { get; set; }

    [Column("CODIGOCOZINHA")]
    public int? KitchenId { get; set; }

    [Column("CFOP")]
    public short? Cfop { get; set; }

    [Column("ORIGEMMERCADORIA")]
    public short? ProductOrigin { get; set; }

    [Column("MODALIDADEBCICMS")]
    public short? IcmsBcModality { get; set; }

    [Column("ALIQUOTATRANSPARENCIA")]
    public decimal? TransparencyRate { get; set; }

    [Column("ALIQUOTAICMS")]
    public decimal? IcmsRate { get; set; }

    [Column("PERCENTUALREDUCAOBCICMS")]
    public decimal? IcmsBcReductionPercentage { get; set; }

    [Column("UTILIZANFCE")]
    public short UseNfce { get; set; }

    [Column("USACONFIGICMS")]
    public short UseIcmsConfig { get; set; }

    [Column("CONFIGICMS")]
    public int? IcmsConfigId { get; set; }

    /// <summary>
    /// This defaults to the text "0", not to empty, so a new product always has a custom code
    /// value.
    /// </summary>
    [Column("CODIGOPERSONALIZADO")]
    [StringLength(15)]
    public string CustomCode { get; set; } = "0";

    [Column("ISENTOTAXASERVICO")]
    [StringLength(1)]
    public char ServiceTaxExempt { get; set; } = 'N';

    [Column("CODIGOPRODUTOTIPO")]
    public int? ProductTypeId { get; set; }

    [Column("PERSONALIZAVEL")]
    public short Customizable { get; set; }

    [Column("ALIQUOTAPIS")]
    public decimal? PisRate { get; set; }

    [Column("ALIQUOTACOFINS")]
    public decimal? CofinsRate { get; set; }

    [Column("COMANDAMOBILE")]
    [StringLength(1)]
    public char MobileCommand { get; set; } = 'S';

    [Column("VERSAOREG")]
    public short? VersionReg { get; set; }

    [Column("VERSAOSINC")]
    public short? VersionSync { get; set; }

    [Column("VALIDADEDIAS")]
    public int? ValidityDays { get; set; }

    /// <summary>
    /// Inside Product the simple name Order refers to this short property, not to the Order entity
    /// type. That type needs qualifying if it is used here.
    /// </summary>
    [Column("ORDEM")]
    public short Order { get; set; }

    [Column("CARDAPIODIGITAL")]
    [StringLength(1)]
    public char DigitalMenu { get; set; } = 'S';

    [Column("MELDANIA")]
    [StringLength(1)]
    public char OnlineMenu { get; set; } = 'S';

    /// <summary>
    /// Thirty-six characters fits a hyphenated GUID string. The value starts empty and nothing in
    /// this class generates it.
    /// </summary>
    [Column("CODIGOGUID")]
    [StringLength(36)]
    public string CodeGuid { get; set; } = string.Empty;

    [Column("CODINDICADORPRODUCAO")]
    public short? ProductionIndicatorId { get; set; }

    [Column("NCM")]
    [StringLength(8)]
    public string? Ncm { get; set; }

    [Column("CNPJFABRICANTE")]
    [StringLength(18)]
    public string? ManufacturerCnpj { get; set; }

    [Column("CODBENEFISCAL")]
    [StringLength(10)]
    public string? TaxBenefitCode { get; set; }

    [Column("DESCRICAO")]
    [StringLength(500)]
    public string? Description { get; set; }

    [Column("MODOPREPARO")]
    [StringLength(5000)]
    public string? PreparationMode { get; set; }

    [Column("SITUACAOTRIBUTARIAPIS")]
    [StringLength(2)]
    public string? PisTaxSituation { get; set; }

    [Column("SITUACAOTRIBUTARIACOFINS")]
    [StringLength(2)]
    public string? CofinsTaxSituation { get; set; }

    /// <summary>
    /// StockControlled, Discontinued and KitchenItem have no initializer. On a new instance they
    /// hold '\0' rather than a letter, unlike the defaulted char flags above.
    /// </summary>
    [Column("ESTOQUECONTROLADO")]
    [StringLength(1)]
    public char StockControlled { get; set; }

    [Column("DESCONTINUADO")]
    [StringLength(1)]
    public char Discontinued { get; set; }

    [Column("ITEMCOZINHA")]
    [StringLength(1)]
    public char KitchenItem { get; set; }

    [Column("CEST")]
    [StringLength(7)]
    public string? Cest { get; set; }

    [Column("SITUACAOTRIBUTARIA")]
    [StringLength(3)]
    public string? TaxSituation { get; set; }

    [Column("TIPOALIQUOTAPIS")]
    [StringLength(1)]
    public string? PisRateType { get; set; }

    [Column("TIPOALIQUOTACOFINS")]
    [StringLength(1)]
    public string? CofinsRateType { get; set; }

    [Column("INDICADORESCALARELEVANTE")]
    [StringLength(1)]
    public string? RelevantScaleIndicator { get; set; }

    [Column("EXTIPI")]
    [StringLength(3)]
    public string? Extipi { get; set; }

    /// <summary>
    /// This follows the same pattern as TagId: a non-nullable key that is 0 on a new instance,
    /// behind a nullable CommercialUnit navigation.
    /// </summary>
    [Column("CODIGOUNIDADECOMERCIAL")]
    public short CommercialUnitId { get; set; }

    // Navigation properties
    [ForeignKey("TagId")]
    public virtual ProductTag? Tag { get; set; }

    [ForeignKey("KitchenId")]
    public virtual Kitchen? Kitchen { get; set; }

    [ForeignKey("ProductTypeId")]
    public virtual ProductType? ProductType { get; set; }

    [ForeignKey("ProductionIndicatorId")]
    public virtual ProductionIndicator? ProductionIndicator { get; set; }

    [ForeignKey("CommercialUnitId")]
    public virtual CommercialUnit? CommercialUnit { get; set; }

    /// <summary>
    /// Starts as an empty HashSet, so details can be added to a new product without a null check.
    /// </summary>
    public virtual ICollection<ProductDetail> ProductDetails { get; set; } = new HashSet<ProductDetail>();
}
