/*
 * Maps a row of the table named Firebird.MEIOPAGAMENTO with a short code, a name, and the
 * SOLICPAGAMENTOFISCAL rows related to it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.MEIOPAGAMENTO")]
    public class MEIOPAGAMENTO
    {
        /// <summary>
        /// Not generated by the database, so each code is chosen by the caller and must be unique.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public short CODIGO { get; set; }

        [StringLength(100)]
        public string NOME { get; set; }

        public virtual ICollection<SOLICPAGAMENTOFISCAL> SOLICPAGAMENTOFISCAL { get; set; }

        public MEIOPAGAMENTO()
        {
            // Initialised empty so related rows can be added right after construction.
            this.SOLICPAGAMENTOFISCAL = new HashSet<SOLICPAGAMENTOFISCAL>();
        }
    }
}
