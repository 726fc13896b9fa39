using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    /// <summary>
    /// Further table (or tab) number joined to an order besides PEDIDOS.NUMERO.
    /// </summary>
    [Table("Firebird.PEDIDOMESAS")]
    public class PEDIDOMESAS
    {
        [Key]
        [Column(Order = 0)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int CODIGOPEDIDO { get; set; }
        [Key]
        [Column(Order = 1)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int NUMERO { get; set; }

        public virtual PEDIDOS PEDIDOS { get; set; }
    }
}
