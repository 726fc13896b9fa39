/*
 * Maps a Firebird.ITEMPEDIDOWIZARDOPCAO row keyed by CODIGOITEMPEDIDO, so each item code appears
 * at most once, paired with one CODIGOWIZARDOPCAO.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.ITEMPEDIDOWIZARDOPCAO")]
    public class ITEMPEDIDOWIZARDOPCAO
    {
        [Key]
        public int CODIGOITEMPEDIDO { get; set; }
        public int CODIGOWIZARDOPCAO { get; set; }

        public virtual ITENSPEDIDO ITENSPEDIDO { get; set; }
    }
}
