/*
 * Entity for Firebird.ORIGEMMERCADORIA: a short key, an optional description, a database-computed
 * text column and the CONFIGICMS rows that point at it.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.ORIGEMMERCADORIA")]
    public partial class ORIGEMMERCADORIA
    {
        public ORIGEMMERCADORIA()
        {
            this.CONFIGICMS = new HashSet<CONFIGICMS>();
        }
    
        [Key]
        public short CODIGO { get; set; }
        [StringLength(255)]
        public string DESCRICAO { get; set; }
        /// <summary>
        /// Marked Computed, so the framework never writes this column on insert or update and reads
        /// it back from the database afterwards; a value set in code is not saved.
        /// </summary>
        [StringLength(265)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)] 
        public string CODIGODESCRICAO { get; set; }
    
        public virtual ICollection<CONFIGICMS> CONFIGICMS { get; set; }
    }
    
}
