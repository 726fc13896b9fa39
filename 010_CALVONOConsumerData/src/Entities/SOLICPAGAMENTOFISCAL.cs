/*
 * Maps one row keyed by CODIGO to an EF entity with non-null CODPEDIDO and CODPOS, non-null
 * decimals VALOR and VALORICMS, and several optional integer codes. It sits beside navigation
 * properties to PEDIDOS, POS and MEIOPAGAMENTO, and its PAGAMENTOS collection starts empty in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.SOLICPAGAMENTOFISCAL")]
    public class SOLICPAGAMENTOFISCAL
    {
        public SOLICPAGAMENTOFISCAL()
        {
            PAGAMENTOS = new HashSet<PAGAMENTOS>();
        }

        [Key]
        public int CODIGO { get; set; }

        public DateTime DATAHORA { get; set; }

        public int CODPEDIDO { get; set; }

        /// <summary>
        /// An int matching the int key POS.CODIGO; it is never null, so a new instance carries 0
        /// until set.
        /// </summary>
        public int CODPOS { get; set; }

        /// <summary>
        /// Non-null decimals, so both start at 0 on a new instance.
        /// </summary>
        public decimal VALOR { get; set; }

        public decimal VALORICMS { get; set; }

        public int? IDPAGAMENTO { get; set; }

        public int? IDPAGAMENTOLOCAL { get; set; }

        public int? IDRESPOSTAFISCAL { get; set; }

        [StringLength(255)]
        public string OBSERVACAO { get; set; }

        public short? CODMEIOPAGAMENTO { get; set; }

        public virtual PEDIDOS PEDIDOS { get; set; }

        public virtual POS POS { get; set; }

        public virtual MEIOPAGAMENTO MEIOPAGAMENTO { get; set; }

        public virtual ICollection<PAGAMENTOS> PAGAMENTOS { get; set; }
    }
}
