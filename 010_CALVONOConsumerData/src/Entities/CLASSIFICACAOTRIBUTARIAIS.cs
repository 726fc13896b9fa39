/*
 * Lookup entity keyed by a code of up to six characters, with a description, a database-computed
 * CODIGODESCRICAO, a link to its SITUACAOTRIBUTARIAIS row and the CONFIGICMS rows that use it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.CLASSIFICACAOTRIBUTARIAIS")]
    public class CLASSIFICACAOTRIBUTARIAIS
    {
        /// <summary>
        /// Gives CONFIGICMS an empty set so a new instance can take children at once.
        /// </summary>
        public CLASSIFICACAOTRIBUTARIAIS()
        {
            this.CONFIGICMS = new HashSet<CONFIGICMS>();
        }

        [Key]
        [StringLength(6)]
        public string CODIGO { get; set; }
        [StringLength(255)]
        public string DESCRICAO { get; set; }
        /// <summary>
        /// Computed: the database fills this value, which is read back after saving and never
        /// written on insert or update.
        /// </summary>
        [StringLength(258)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public string CODIGODESCRICAO { get; set; }
        [StringLength(3)]
        public string CODIGOSTIS { get; set; }

        public virtual ICollection<CONFIGICMS> CONFIGICMS { get; set; }
        public virtual SITUACAOTRIBUTARIAIS SITUACAOTRIBUTARIAIS { get; set; }
    }
}
