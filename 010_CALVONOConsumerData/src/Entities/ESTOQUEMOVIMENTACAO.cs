/*
 * Maps one row of the table named in its Table attribute to an EF entity keyed by CODIGO. A
 * non-null CODIGOPRODUTODETALHE sits beside the PRODUTODETALHE navigation, and optional
 * ITENSPEDIDO and USUARIOS links sit beside nullable codes. The quantities and VALORCOMPRA are
 * nullable decimals, and DATAINSERT is the only timestamp that can't be null.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.ESTOQUEMOVIMENTACAO")]
    public class ESTOQUEMOVIMENTACAO
    {
        [Key]
        public int CODIGO { get; set; }

        public int CODIGOPRODUTODETALHE { get; set; }

        public int? CODIGOITEMPEDIDO { get; set; }

        public int? CODIGOUSUARIO { get; set; }

        public decimal? QTDINICIAL { get; set; }

        public decimal? QTD { get; set; }

        public decimal? QTDFINAL { get; set; }

        public decimal? VALORCOMPRA { get; set; }

        [StringLength(1)]
        public string TIPO { get; set; }

        [StringLength(255)]
        public string OBSERVACAO { get; set; }

        /// <summary>
        /// Non-nullable, so a new instance holds DateTime.MinValue until code sets it.
        /// </summary>
        public DateTime DATAINSERT { get; set; }

        public DateTime? DATAUPDATE { get; set; }

        public DateTime? DATADELETE { get; set; }

        public short? VERSAOREG { get; set; }

        public short? VERSAOSINC { get; set; }

        /// <summary>
        /// No navigation property in this class sits beside this code. Loading the row it refers to
        /// therefore takes a separate query on its value.
        /// </summary>
        public int? CODIGOMOVIMENTACAOESTORNO { get; set; }

        public virtual ITENSPEDIDO ITENSPEDIDO { get; set; }

        public virtual PRODUTODETALHE PRODUTODETALHE { get; set; }

        public virtual USUARIOS USUARIOS { get; set; }
    }
}
