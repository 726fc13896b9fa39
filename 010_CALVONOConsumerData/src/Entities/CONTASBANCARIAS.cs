/*
 * Maps the CONTASBANCARIAS table in schema Firebird to an entity whose CONTASPAGAR collection
 * holds the payable rows related to each account.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Spatial;

    [Table("Firebird.CONTASBANCARIAS")]
    public partial class CONTASBANCARIAS
    {
        /// <summary>
        /// The collection starts empty so code can add payables to a new account without a null
        /// check.
        /// </summary>
        public CONTASBANCARIAS()
        {
            this.CONTASPAGAR = new HashSet<CONTASPAGAR>();
        }

        [Key]
        public int CODIGO { get; set; }

        [Required]
        [StringLength(50)]
        public string DESCRICAO { get; set; }

        /// <summary>
        /// A required one-character code; null or empty fails validation on save.
        /// </summary>
        [Required]
        [StringLength(1)]
        public string TIPO { get; set; }

        public decimal? SALDOINICIAL { get; set; }

        public int? DIAFECHAMENTOFATURA { get; set; }

        public short? VERSAOREG { get; set; }

        public short? VERSAOSINC { get; set; }

        public virtual ICollection<CONTASPAGAR> CONTASPAGAR { get; set; }
    }
}
