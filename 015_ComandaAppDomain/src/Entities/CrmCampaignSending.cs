/*
 * Records one send of a campaign to a client in CRMCAMPANHAENVIO. SentAt is not nullable, so every
 * row carries a send time.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities
{
    [Table("CRMCAMPANHAENVIO")]
    public class CrmCampaignSending
    {
        [Key]
        [Column("CODIGO")]
        public int Id { get; set; }

        [Column("CODIGOCRMCAMPANHA")]
        public int CrmCampaignId { get; set; }

        /// <summary>
        /// Only the campaign has a navigation here, so the client is reachable just through this
        /// key.
        /// </summary>
        [Column("CODIGOCLIENTE")]
        public int ClientId { get; set; }

        [Column("ENVIADOEM")]
        public DateTime SentAt { get; set; }

        // Navigation properties
        [ForeignKey("CrmCampaignId")]
        public virtual CrmCampaign CrmCampaign { get; set; } = null!;
    }
}
