/*
 * Maps REGIMETRIBUTARIO to a tax regime with a short integer key and a name, and lists the
 * ConfigNfce rows that refer to it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities
{
    [Table("REGIMETRIBUTARIO")]
    public class TaxRegime
    {
        /// <summary>
        /// The collection starts empty, so it is never null on a new instance.
        /// </summary>
        public TaxRegime()
        {
            ConfigNfces = new HashSet<ConfigNfce>();
        }

        [Key]
        [Column("CODIGO")]
        public short Id { get; set; }

        [Column("NOME")]
        [StringLength(255)]
        public string Name { get; set; }

        public virtual ICollection<ConfigNfce> ConfigNfces { get; set; }
    }
}
