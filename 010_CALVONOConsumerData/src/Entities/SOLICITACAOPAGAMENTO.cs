/*
 * Payment request row keyed by CODIGO that links a PEDIDOS row, a payment form and an
 * OPERADORACARTAO row to a decimal VALOR and a set of unbounded string columns, from IDPAGAMENTO
 * to IDENDTOEND. The constructor starts the PAGAMENTOS collection empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.SOLICITACAOPAGAMENTO")]
    public class SOLICITACAOPAGAMENTO
    {
        public SOLICITACAOPAGAMENTO()
        {
            PAGAMENTOS = new HashSet<PAGAMENTOS>();
        }

        [Key]
        public int CODIGO { get; set; }
        public System.DateTime DATAHORA { get; set; }
        public int CODPEDIDO { get; set; }
        public int CODIGOFORMAPAGAMENTO { get; set; }
        /// <summary>
        /// Non-nullable short, so every request carries an operator code, which is 0 when unset.
        /// </summary>
        public short CODIGOOPERADORACARTAO { get; set; }
        public decimal VALOR { get; set; }
        /// <summary>
        /// These strings have no StringLength, so validation places no limit on their length.
        /// </summary>
        public string IDPAGAMENTO { get; set; }
        public string IDREFERENCIA { get; set; }
        public string IDTRANSACAO { get; set; }
        public string QRTRANSACAO { get; set; }
        public string TIPOTRANSACAO { get; set; }
        public string PROVEDOR { get; set; }
        public string SITUACAO { get; set; }
        public string IDENDTOEND { get; set; }

        public virtual PEDIDOS PEDIDOS { get; set; }
        public virtual FORMASPAGAMENTO FORMASPAGAMENTO { get; set; }
        public virtual OPERADORACARTAO OPERADORACARTAO { get; set; }
        public virtual ICollection<PAGAMENTOS> PAGAMENTOS { get; set; }
    }
}
