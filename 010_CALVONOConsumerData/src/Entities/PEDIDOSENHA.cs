using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    /// <summary>
    /// Ticket-number setup of orders (single row). MODULOS holds the letters of the order types
    /// that get a ticket; UTILIZAR, CUPOM and CUPOMNF are "S"/"N".
    /// </summary>
    [Table("Firebird.PEDIDOSENHA")]
    public class PEDIDOSENHA
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int NUMEROINICIAL { get; set; }
        public Nullable<int> NUMEROATUAL { get; set; }
        [StringLength(255)]
        public string MODULOS { get; set; }
        [StringLength(1)]
        public string UTILIZAR { get; set; }
        [StringLength(1)]
        public string CUPOM { get; set; }
        [StringLength(1)]
        public string CUPOMNF { get; set; }
    }
}
