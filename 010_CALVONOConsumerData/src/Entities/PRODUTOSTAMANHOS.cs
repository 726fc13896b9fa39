using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    /// <summary>
    /// Sizes of the older product model (see clsProdutosTamanhos).
    /// </summary>
    [Table("Firebird.PRODUTOSTAMANHOS")]
    public class PRODUTOSTAMANHOS
    {
        [Key]
        public int CODIGO { get; set; }
        [StringLength(30)]
        public string DESCRICAO { get; set; }
        [StringLength(30)]
        public string SIGLA { get; set; }
    }
}
