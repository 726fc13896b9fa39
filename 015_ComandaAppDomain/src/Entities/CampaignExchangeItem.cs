/*
 * Records, in CAMPANHAITENSTROCA, one product detail that a campaign lists for exchange. The row
 * is keyed by its own Id, so one campaign can have many such rows.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("CAMPANHAITENSTROCA")]
public class CampaignExchangeItem
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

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
