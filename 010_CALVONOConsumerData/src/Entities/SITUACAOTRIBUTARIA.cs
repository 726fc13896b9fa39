/*
 * Entity for Firebird.SITUACAOTRIBUTARIA keyed by a code string of up to three characters, with a
 * required type, an optional description, a database-computed text column and its CONFIGICMS and
 * ITEMPEDIDOFISCAL rows.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.SITUACAOTRIBUTARIA")]
    public partial class SITUACAOTRIBUTARIA
    {
        public SITUACAOTRIBUTARIA()
        {
            this.CONFIGICMS = new HashSet<CONFIGICMS>();
            this.ITEMPEDIDOFISCAL = new HashSet<ITEMPEDIDOFISCAL>();
        }
    
        /// <summary>
        /// The database does not generate a string key, so the caller must supply a code of at most
        /// three characters before saving.
        /// </summary>
        [Key]
        [StringLength(3)]
        public string CODIGO { get; set; }
        [Required]
        [StringLength(5)]
        public string TIPO { get; set; }
        [StringLength(255)]
        public string DESCRICAO { get; set; }
        /// <summary>
        /// Computed, so it is read back from the database after each save and never written from
        /// code.
        /// </summary>
        [StringLength(258)]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)] 
        public string CODIGODESCRICAO { get; set; }
    
        public virtual ICollection<CONFIGICMS> CONFIGICMS { get; set; }
        public virtual ICollection<ITEMPEDIDOFISCAL> ITEMPEDIDOFISCAL { get; set; }
    }
    
}
