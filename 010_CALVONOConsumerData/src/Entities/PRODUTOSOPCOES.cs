/*
 * Entity for Firebird.PRODUTOSOPCOES: an option row under a PRODUTOSTIPO, reached through
 * CODIGOPRODUTOTIPO, with a description, a two-character SIGLA and a one-character DESCONTINUADO
 * flag.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.PRODUTOSOPCOES")]
    public partial class PRODUTOSOPCOES
    {
        [Key]
        public int CODIGO { get; set; }
        public int CODIGOPRODUTOTIPO { get; set; }
        [Required]
        [StringLength(100)]
        public string DESCRICAO { get; set; }
        [Required]
        [StringLength(2)]
        public string SIGLA { get; set; }
        /// <summary>
        /// Required and limited to one character, so a null or empty value fails validation.
        /// </summary>
        [Required]
        [StringLength(1)]
        public string DESCONTINUADO { get; set; }
    
        public virtual PRODUTOSTIPO PRODUTOSTIPO { get; set; }
    }
    
}
