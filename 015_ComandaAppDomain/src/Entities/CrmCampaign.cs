/*
 * Describes a CRM campaign in table CRMCAMPANHA and ties it to lookup rows for type, status,
 * sending channel, segment and schedule through short foreign keys. The clients targeted and the
 * sendings made are kept as two collections that the constructor starts empty. The segment and
 * schedule keys are nullable, so a campaign can exist without either.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities
{
    [Table("CRMCAMPANHA")]
    public class CrmCampaign
    {
        public CrmCampaign()
        {
            CrmCampaignClients = new HashSet<CrmCampaignClient>();
            CrmCampaignSendings = new HashSet<CrmCampaignSending>();
        }

        [Key]
        [Column("CODIGO")]
        public int Id { get; set; }

        [Column("CODIGOCRMTIPOCAMPANHA")]
        public short CrmCampaignTypeId { get; set; }

        [Column("CODIGOCRMSTATUSCAMPANHA")]
        public short CrmCampaignStatusId { get; set; }

        [Column("CODIGOCANALENVIO")]
        public short SendingChannelId { get; set; }

        [Column("CODIGOCRMSEGMENTO")]
        public short? CrmSegmentId { get; set; }

        [Column("CODIGOAGENDA")]
        public short? ScheduleId { get; set; }

        [Column("NOME")]
        [StringLength(255)]
        public string? Name { get; set; }

        [Column("MENSAGEM")]
        [StringLength(500)]
        public string? Message { get; set; }

        /// <summary>
        /// Start and end moments are nullable, so a null is stored as NULL rather than as a default
        /// date.
        /// </summary>
        [Column("INICIOEM")]
        public DateTime? StartedAt { get; set; }

        [Column("TERMINOEM")]
        public DateTime? EndedAt { get; set; }

        [Column("EXCLUIDOEM")]
        public DateTime? DeletedAt { get; set; }

        // Navigation properties
        [ForeignKey("CrmCampaignTypeId")]
        public virtual CrmCampaignType CrmCampaignType { get; set; } = null!;

        [ForeignKey("CrmSegmentId")]
        public virtual CrmSegment CrmSegment { get; set; } = null!;

        [ForeignKey("CrmCampaignStatusId")]
        public virtual CrmCampaignStatus CrmCampaignStatus { get; set; } = null!;

        [ForeignKey("SendingChannelId")]
        public virtual SendingChannel SendingChannel { get; set; } = null!;

        [ForeignKey("ScheduleId")]
        public virtual Schedule Schedule { get; set; } = null!;

        /// <summary>
        /// Each CrmCampaignClients entry has a nullable SentAt, while every CrmCampaignSendings row
        /// carries a SentAt value, as their classes declare.
        /// </summary>
        public virtual ICollection<CrmCampaignClient> CrmCampaignClients { get; set; }
        
        public virtual ICollection<CrmCampaignSending> CrmCampaignSendings { get; set; }
    }
}
