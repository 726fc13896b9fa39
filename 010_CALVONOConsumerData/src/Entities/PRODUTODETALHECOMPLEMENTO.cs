/*
 * Maps a Firebird.PRODUTODETALHECOMPLEMENTO row carrying two int codes and two PRODUTODETALHE
 * references, so one row relates two rows of that table. It also holds a GUID text of up to 36
 * characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.PRODUTODETALHECOMPLEMENTO")]
    public class PRODUTODETALHECOMPLEMENTO
    {
        [Key]
        public int CODIGO { get; set; }
        public int CODIGOPRODUTODETALHE { get; set; }
        public int CODIGOPRODUTODETALHECOMPLEMENTO { get; set; }
        [StringLength(36)]
        public string CODIGOGUID { get; set; }

        public virtual PRODUTODETALHE PRODUTODETALHE { get; set; }
        public virtual PRODUTODETALHE PRODUTODETALHE_COMPLEMENTO { get; set; }
    }
}
