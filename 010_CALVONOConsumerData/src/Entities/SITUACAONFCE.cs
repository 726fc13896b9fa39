/*
 * Entity for Firebird.SITUACAONFCE: a short key, a required description of at most 50 characters
 * and collections of NFCE, NFE and NFXML rows. The constructor seeds the NFCE and NFE collections
 * as empty sets.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.SITUACAONFCE")]
    public partial class SITUACAONFCE
    {
        public SITUACAONFCE()
        {
            this.NFCE = new HashSet<NFCE>();
            this.NFE = new HashSet<NFE>();
        }
    
        [Key]
        public short CODIGO { get; set; }
        [Required]
        [StringLength(50)]
        public string DESCRICAO { get; set; }
    
        public virtual ICollection<NFCE> NFCE { get; set; }
        public virtual ICollection<NFE> NFE { get; set; }
        public virtual ICollection<NFXML> NFXML { get; set; }
    }
    
}
