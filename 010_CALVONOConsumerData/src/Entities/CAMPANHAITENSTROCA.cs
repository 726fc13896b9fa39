using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    /// <summary>
    /// Product detail a loyalty campaign lets the customer take in exchange for points.
    /// </summary>
    [Table("Firebird.CAMPANHAITENSTROCA")]
    public class CAMPANHAITENSTROCA
    {
        [Key]
        public int CODIGO { get; set; }
        public int CODIGOCAMPANHA { get; set; }
        public int CODIGOPRODUTODETALHE { get; set; }

        public virtual CAMPANHA CAMPANHA { get; set; }
        public virtual PRODUTODETALHE PRODUTODETALHE { get; set; }
    }
}
