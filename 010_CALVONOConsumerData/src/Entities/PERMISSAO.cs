/*
 * Entity for Firebird.PERMISSAO: a caller-assigned int key, three required strings and the ACESSO
 * rows that refer to it.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.PERMISSAO")]
    public partial class PERMISSAO
    {
        public PERMISSAO()
        {
            this.ACESSO = new HashSet<ACESSO>();
        }
    
        /// <summary>
        /// With DatabaseGenerated None the code must be set before saving; if it is left alone, 0
        /// is stored.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int CODIGO { get; set; }
        /// <summary>
        /// Required with a length of 1, so null or empty fails validation and only a single
        /// character fits.
        /// </summary>
        [Required]
        [StringLength(1)]
        public string TIPO { get; set; }
        [Required]
        [StringLength(50)]
        public string RECURSO { get; set; }
        [Required]
        [StringLength(255)]
        public string DESCRICAO { get; set; }
    
        public virtual ICollection<ACESSO> ACESSO { get; set; }
    }
    
}
