/*
 * Maps one row of the Firebird.CAIXA table for Entity Framework. It holds the row's scalar
 * columns, a USUARIOS reference, and collections of the CAIXAOPERACAO and PAGAMENTOS rows tied to
 * it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.CAIXA")]
    public class CAIXA
    {
        /// <summary>
        /// Both collections start as empty sets, so related rows can be added to a new instance
        /// without a null check.
        /// </summary>
        public CAIXA()
        {
            this.CAIXAOPERACAO = new HashSet<CAIXAOPERACAO>();
            this.PAGAMENTOS = new HashSet<PAGAMENTOS>();
        }

        [Key]
        public int CODIGO { get; set; }
        public int CODIGOUSUARIO { get; set; }
        /// <summary>
        /// This property is not nullable, so if it is never assigned it keeps DateTime.MinValue.
        /// </summary>
        public System.DateTime DATAABERTURA { get; set; }
        public Nullable<System.DateTime> DATAFECHAMENTO { get; set; }
        public decimal SALDOINICIAL { get; set; }
        public Nullable<decimal> SALDOFINAL { get; set; }
        public Nullable<decimal> SALDOFINALINFORMADO { get; set; }
        [StringLength(255)]
        public string OBSERVACAO { get; set; }
        public Nullable<short> VERSAOREG { get; set; }
        public Nullable<short> VERSAOSINC { get; set; }

        public virtual USUARIOS USUARIOS { get; set; }
        public virtual ICollection<CAIXAOPERACAO> CAIXAOPERACAO { get; set; }
        public virtual ICollection<PAGAMENTOS> PAGAMENTOS { get; set; }
    }
}
