/*
 * Links a campaign to one client, stored in CRMCAMPANHACLIENTE, with a nullable SentAt and
 * DeletedAt for each link.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities
{
    [Table("CRMCAMPANHACLIENTE")]
    public class CrmCampaignClient
    {
        [Key]
        [Column("CODIGO")]
        public int Id { get; set; }

        [Column("CODIGOCRMCAMPANHA")]
        public int CrmCampaignId { get; set; }

        [Column("CODIGOCLIENTE")]
        public int ClientId { get; set; }

        [Column("ENVIADOEM")]
        public DateTime? SentAt { get; set; }

        [Column("EXCLUIDOEM")]
        public DateTime? DeletedAt { get; set; }

        // Navigation properties
        [ForeignKey("CrmCampaignId")]
        public virtual CrmCampaign CrmCampaign { get; set; } = null!;

        /// <summary>
        /// ClientId points at a Contact row, so campaign clients are contacts; the navigation is
        /// named Client, not Contact.
        /// </summary>
        [ForeignKey("ClientId")]
        public virtual Contact Client { get; set; } = null!;
    }
}
