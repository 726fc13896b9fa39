/*
 * Lookup row of CRMSEGMENTO keyed by a short, with an optional name and the campaigns whose
 * nullable CrmSegmentId points to it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities
{
    [Table("CRMSEGMENTO")]
    public class CrmSegment
    {
        [Key]
        [Column("CODIGO")]
        public short Id { get; set; }

        [Column("NOME")]
        [StringLength(100)]
        public string? Name { get; set; }

        // Navigation properties
        public virtual ICollection<CrmCampaign> CrmCampaigns { get; set; } = new HashSet<CrmCampaign>();
    }
}
