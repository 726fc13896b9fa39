/*
 * Entity for Firebird.REGIMETRIBUTARIO: a short key and a required name of at most 255 characters,
 * with the CONFIGNFCE rows that reference it seeded as an empty set.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.REGIMETRIBUTARIO")]
    public partial class REGIMETRIBUTARIO
    {
        public REGIMETRIBUTARIO()
        {
            this.CONFIGNFCE = new HashSet<CONFIGNFCE>();
        }
    
        [Key]
        public short CODIGO { get; set; }
        [Required]
        [StringLength(255)]
        public string NOME { get; set; }
    
        public virtual ICollection<CONFIGNFCE> CONFIGNFCE { get; set; }
    }
    
}
