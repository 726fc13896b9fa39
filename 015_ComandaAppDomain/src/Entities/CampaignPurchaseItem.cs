/*
 * Records, in CAMPANHAITENSCOMPRA, a product detail tied to a campaign's purchase list.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("CAMPANHAITENSCOMPRA")]
public class CampaignPurchaseItem
{
    /// <summary>
    /// CampaignId is the only key, so Entity Framework treats each campaign id as identifying a
    /// single row in this table.
    /// </summary>
    [Key]
    [Column("CODIGOCAMPANHA")]
    public int CampaignId { get; set; }

    [Column("CODIGOPRODUTODETALHE")]
    public int ProductDetailId { get; set; }

    // Propriedades de Navegação
    [ForeignKey("CampaignId")]
    public virtual Campaign? Campaign { get; set; }

    [ForeignKey("ProductDetailId")]
    public virtual ProductDetail? ProductDetail { get; set; }
}
