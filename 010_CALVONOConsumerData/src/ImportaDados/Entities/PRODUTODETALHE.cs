/*
 * EF entity for Firebird.PRODUTODETALHE. Its five [NotMapped] integer properties are held only in
 * memory: EF never loads them, so on every row it reads they stay 0 or null until code sets them.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.ImportaDados.Entities
{
    [Table("Firebird.PRODUTODETALHE")]
    public partial class PRODUTODETALHE
    {
        public PRODUTODETALHE()
        {
        }

        [Key]
        public Int32 CODIGO { get; set; }

        [NotMapped]
        public Int32 CODIGO_original { get; set; }

        [NotMapped]
        public Int32? CODIGO_originalProdutoDetalheDuplicado { get; set; }

        public Int32 CODIGOPRODUTO { get; set; }

        [NotMapped]
        public Int32 CODIGOPRODUTO_original { get; set; }

        public Int32? CODIGOPRODUTOTAMANHO { get; set; }

        [NotMapped]
        public Int32? CODIGOPRODUTOTAMANHO_original { get; set; }

        [NotMapped]
        public Int32? CODIGO_originalProdutoDuplicado { get; set; }

        public Decimal? PRECOCUSTO { get; set; }

        public Decimal PRECOVENDA { get; set; }

        /// <summary>
        /// Stock values here are nullable decimals, while PRODUTOS stores them as Int32, so copying
        /// between the two needs a conversion.
        /// </summary>
        public Decimal? ESTOQUEATUAL { get; set; }

        public Decimal? ESTOQUEMINIMO { get; set; }

        /// <summary>
        /// A Boolean here, but a one-character string in PRODUTOS.ESTOQUECONTROLADO.
        /// </summary>
        public Boolean ESTOQUECONTROLADO { get; set; }

        /// <summary>
        /// Optional, but a value longer than 14 characters fails validation.
        /// </summary>
        [StringLength(14)]
        public String CODIGOBARRA { get; set; }

        public DateTime? DATADELETE { get; set; }

        public Boolean DESKTOP { get; set; }

        public Boolean COMANDAMOBILE { get; set; }

        public Boolean CARDAPIODIGITAL { get; set; }

        public Boolean MELDANIA { get; set; }

        public DateTime? DATAPAUSADO { get; set; }
    }
}
