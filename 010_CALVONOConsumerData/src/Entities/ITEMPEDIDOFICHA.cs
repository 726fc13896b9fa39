/*
 * Maps a Firebird.ITEMPEDIDOFICHA row that links an ITENSPEDIDO row, a PRODUTODETALHE row and a
 * CONTATOS row by code, with timestamps and a navigation to each.
 */
namespace CALVONO.Consumer.Data.Entities {
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("Firebird.ITEMPEDIDOFICHA")]
    public partial class ITEMPEDIDOFICHA
    {
        [Key]
        public int CODIGO { get; set; }
        /// <summary>
        /// All three codes are non-nullable ints, so every row carries each of them, and an unset
        /// code is 0 rather than null.
        /// </summary>
        public int CODIGOITEMPEDIDO { get; set; }
        public int CODIGOPRODUTODETALHE { get; set; }
        public int CODIGOCOLABORADOR { get; set; }

        public System.DateTime DATAINSERT { get; set; }
        public Nullable<System.DateTime> DATAUPDATE { get; set; }
        public Nullable<System.DateTime> DATADELETE { get; set; }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public virtual ITENSPEDIDO ITENSPEDIDO { get; set; }
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public virtual PRODUTODETALHE PRODUTODETALHE { get; set; }
        /// <summary>
        /// The contact navigation is named COLABORADOR rather than after its type, CONTATOS.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1819:PropriedadesNãoDevemRetornarMatrizes")]
        public virtual CONTATOS COLABORADOR { get; set; }
    }
}
