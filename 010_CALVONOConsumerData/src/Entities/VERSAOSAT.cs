/*
 * Entity holding a required VERSAO string of up to 10 characters and the CONFIGNFCE rows that
 * point to it; that collection starts as an empty set.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.VERSAOSAT")]
    public class VERSAOSAT
    {
        public VERSAOSAT()
        {
            CONFIGNFCE = new HashSet<CONFIGNFCE>();
        }

        [Key]
        public int CODIGO { get; set; }

        [Required]
        [StringLength(10)]
        public string VERSAO { get; set; }

        public virtual ICollection<CONFIGNFCE> CONFIGNFCE { get; set; }
    }
}
