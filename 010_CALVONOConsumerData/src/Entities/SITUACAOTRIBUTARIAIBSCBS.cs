/*
 * Lookup entity keyed by a three-character code, with a description and a database-computed
 * CODIGODESCRICAO, holding the CLASSIFICACAOTRIBUTARIAIBSCBS rows under it and the CONFIGICMS rows
 * that refer to it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.SITUACAOTRIBUTARIAIBSCBS")]
    public class SITUACAOTRIBUTARIAIBSCBS
    {
        /// <summary>
        /// Both collections are created empty here so new instances accept children straight away.
        /// </summary>
        public SITUACAOTRIBUTARIAIBSCBS()
        {
            this.CONFIGICMS = new HashSet<CONFIGICMS>();
            this.CLASSIFICACAOTRIBUTARIAIBSCBS = new HashSet<CLASSIFICACAOTRIBUTARIAIBSCBS>();
        }

        [Key]
        [StringLength(3)]
        public string CODIGO { get; set; }
        [StringLength(255)]
        public string DESCRICAO { get; set; }
        /// <summary>
        /// Computed by the database; the value is read after saving and is not sent on insert or
        /// update.
        /// </summary>
        [StringLength(258)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public string CODIGODESCRICAO { get; set; }

        public virtual ICollection<CONFIGICMS> CONFIGICMS { get; set; }
        public virtual ICollection<CLASSIFICACAOTRIBUTARIAIBSCBS> CLASSIFICACAOTRIBUTARIAIBSCBS { get; set; }
    }
}
