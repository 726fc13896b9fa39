/*
 * EF entity for Firebird.PRODUTOFICHA, holding the Int32 columns CODIGOPRODUTODETALHE and
 * CODIGOPRODUTODETALHEITEM, each paired with a [NotMapped] _original value.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.ImportaDados.Entities
{
    [Table("Firebird.PRODUTOFICHA")]
    public partial class PRODUTOFICHA
    {
        /// <summary>
        /// Unlike the other CODIGO keys in these entities, this one has no _original companion.
        /// </summary>
        [Key]
        public Int32 CODIGO { get; set; }

        public Int32 CODIGOPRODUTODETALHE { get; set; }

        [NotMapped]
        public Int32 CODIGOPRODUTODETALHE_original { get; set; }

        public Int32 CODIGOPRODUTODETALHEITEM { get; set; }

        [NotMapped]
        public Int32 CODIGOPRODUTODETALHEITEM_original { get; set; }

        public Decimal? QUANTIDADE { get; set; }

        public Decimal? PRECOPROMO { get; set; }
    }
}
