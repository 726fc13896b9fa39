/*
 * Maps one Firebird.CAMPANHAEXTRATO row under a CAMPANHACONTATO, holding a previous balance,
 * optional debit and credit amounts and a final balance. Nullable codes can tie it to an
 * ITENSPEDIDO item and a PEDIDOS order.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.CAMPANHAEXTRATO")]
    public class CAMPANHAEXTRATO
    {
        [Key]
        public int CODIGO { get; set; }
        public int CODIGOCAMPANHACONTATO { get; set; }
        public Nullable<int> CODIGOITEMPEDIDO { get; set; }
        /// <summary>
        /// The class computes nothing. SALDOANTERIOR, VALORDEBITO, VALORCREDITO and SALDOAFINAL are
        /// stored exactly as given, so keeping them consistent falls to the code that fills them.
        /// </summary>
        public decimal SALDOANTERIOR { get; set; }
        public Nullable<decimal> VALORDEBITO { get; set; }
        public Nullable<decimal> VALORCREDITO { get; set; }
        public decimal SALDOAFINAL { get; set; }
        [StringLength(255)]
        public string OBSERVACAO { get; set; }
        public System.DateTime DATAINSERT { get; set; }
        public Nullable<System.DateTime> DATAUPDATE { get; set; }
        public Nullable<System.DateTime> DATADELETE { get; set; }
        public Nullable<short> VERSAOREG { get; set; }
        public Nullable<short> VERSAOSINC { get; set; }
        public Nullable<System.DateTime> DATAVALIDADE { get; set; }
        public Nullable<int> CODIGOPEDIDO { get; set; }

        public virtual CAMPANHACONTATO CAMPANHACONTATO { get; set; }
        public virtual ITENSPEDIDO ITENSPEDIDO { get; set; }
        public virtual PEDIDOS PEDIDO { get; set; }
    }
}
