/*
 * Lookup entity keyed by a code of up to three characters, with a description, a database-computed
 * CODIGODESCRICAO, and collections of the CLASSIFICACAOTRIBUTARIAIS rows under it and the
 * CONFIGICMS rows that use it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.SITUACAOTRIBUTARIAIS")]
    public class SITUACAOTRIBUTARIAIS
    {
        /// <summary>
        /// Starts both collections empty so children can be added without a null check.
        /// </summary>
        public SITUACAOTRIBUTARIAIS()
        {
            this.CONFIGICMS = new HashSet<CONFIGICMS>();
            this.CLASSIFICACAOTRIBUTARIAIS = new HashSet<CLASSIFICACAOTRIBUTARIAIS>();
        }

        [Key]
        [StringLength(3)]
        public string CODIGO { get; set; }
        [StringLength(255)]
        public string DESCRICAO { get; set; }
        /// <summary>
        /// The database computes this column, so values set in code are not written on insert or
        /// update.
        /// </summary>
        [StringLength(258)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public string CODIGODESCRICAO { get; set; }

        public virtual ICollection<CONFIGICMS> CONFIGICMS { get; set; }
        public virtual ICollection<CLASSIFICACAOTRIBUTARIAIS> CLASSIFICACAOTRIBUTARIAIS { get; set; }
    }
}
