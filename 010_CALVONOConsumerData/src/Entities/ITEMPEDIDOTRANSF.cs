/*
 * Maps a Firebird.ITEMPEDIDOTRANSF row with an insert time and three required integer codes,
 * CODPEDIDOORIGEM, CODPEDIDODESTINO and CODITEMPEDIDO, plus an ITENSPEDIDO reference.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.ITEMPEDIDOTRANSF")]
    public class ITEMPEDIDOTRANSF
    {
        [Key]
        public int CODIGO { get; set; }
        public DateTime INSERIDOEM { get; set; }
        public int CODPEDIDOORIGEM { get; set; }
        public int CODPEDIDODESTINO { get; set; }
        public int CODITEMPEDIDO { get; set; }

        public virtual ITENSPEDIDO ITENSPEDIDO { get; set; }
    }
}
