/*
 * Maps the COZINHAS table in schema Firebird to an entity holding a required description, optional
 * printer, port and IP text, and collections of the CONFIGLOCAL and PRODUTOS rows related to it.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Spatial;

    [Table("Firebird.COZINHAS")]
    public partial class COZINHAS
    {
        /// <summary>
        /// Both collections start empty, so related rows can be added to a new instance without a
        /// null check.
        /// </summary>
        public COZINHAS()
        {
            this.CONFIGLOCAL = new HashSet<CONFIGLOCAL>();
            this.PRODUTOS = new HashSet<PRODUTOS>();
        }

        [Key]
        public int CODIGO { get; set; }

        [Required]
        [StringLength(50)]
        public string DESCRICAO { get; set; }

        [StringLength(50)]
        public string IMPRESSORA { get; set; }

        [StringLength(30)]
        public string PORTA { get; set; }

        [StringLength(30)]
        public string IP { get; set; }

        public short? VERSAOREG { get; set; }

        public short? VERSAOSINC { get; set; }

        public virtual ICollection<CONFIGLOCAL> CONFIGLOCAL { get; set; }

        public virtual ICollection<PRODUTOS> PRODUTOS { get; set; }
    }
}
