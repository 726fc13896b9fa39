/*
 * Maps CANALENVIO as a short-keyed lookup with a name; the CrmCampaigns set is created inline, so
 * a new instance never holds null there.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("CANALENVIO")]
public class SendingChannel
{
    [Key]
    [Column("CODIGO")]
    public short Id { get; set; }
    
    [Column("NOME")]
    [StringLength(100)]
    public string Name { get; set; }
    
    public virtual ICollection<CrmCampaign> CrmCampaigns { get; set; } = new HashSet<CrmCampaign>();
}
