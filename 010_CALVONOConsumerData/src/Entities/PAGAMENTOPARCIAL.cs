/*
 * Maps a Firebird.PAGAMENTOPARCIAL row: an amount recorded against one ITENSPEDIDO row, optionally
 * tied to a PAGAMENTOS row, with timestamps.
 */
namespace CALVONO.Consumer.Data.Entities {
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.PAGAMENTOPARCIAL")]
    public partial class PAGAMENTOPARCIAL
    {
        [Key]
        public int CODIGO { get; set; }

        /// <summary>
        /// CODIGOITEMPEDIDO cannot be null while CODIGOPAGAMENTO can, so a row may lack a payment
        /// code but never an item code.
        /// </summary>
        public int CODIGOITEMPEDIDO { get; set; }

        public Nullable<int> CODIGOPAGAMENTO { get; set; }

        /// <summary>
        /// No Range is set here, so annotations put no bound on VALOR.
        /// </summary>
        public decimal VALOR { get; set; }

        public System.DateTime DATAINSERT { get; set; }

        public Nullable<System.DateTime> DATAUPDATE { get; set; }

        public Nullable<System.DateTime> DATADELETE { get; set; }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public virtual ITENSPEDIDO ITENSPEDIDO { get; set; }
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public virtual PAGAMENTOS PAGAMENTOS { get; set; }
    }
}
