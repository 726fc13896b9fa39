/*
 * Lookup entity keyed by a short CODIGO with an optional NOME of up to 255 characters, listing the
 * campaigns that point to it in a set that starts empty.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.CRMSTATUSCAMPANHA")]
    public class CRMSTATUSCAMPANHA
    {
        [Key]
        public short CODIGO { get; set; }
        [StringLength(255)]
        public string NOME { get; set; }

        public virtual ICollection<CRMCAMPANHA> CRMCAMPANHALIST { get; set; } = new HashSet<CRMCAMPANHA>();
    }
}
