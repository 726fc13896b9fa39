/*
 * EF entity for the wide Firebird.PRODUTOS row. Six properties are [NotMapped] and exist only in
 * memory: four _original codes, CODIGO_originalProdutoDuplicado and UNIDADECOMERCIALIZACAO. Seven
 * one-character string columns are Required, so each must hold a non-empty value before
 * SaveChanges, or validation throws.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.ImportaDados.Entities
{
    [Table("Firebird.PRODUTOS")]
    public partial class PRODUTOS
    {
        public PRODUTOS()
        {
        }

        [Key]
        public Int32 CODIGO { get; set; }

        [NotMapped]
        public Int32 CODIGO_original { get; set; }

        [NotMapped]
        public Int32? CODIGO_originalProdutoDuplicado { get; set; }

        /// <summary>
        /// Non-nullable, so every row carries a CODIGOETIQUETA value, which is 0 if never set.
        /// CODIGOCOZINHA and CONFIGICMS, by contrast, may be null.
        /// </summary>
        public Int32 CODIGOETIQUETA { get; set; }

        [NotMapped]
        public Int32 CODIGOETIQUETA_original { get; set; }

        /// <summary>
        /// Has no _original companion, unlike CODIGOETIQUETA, CODIGOCOZINHA and CONFIGICMS.
        /// </summary>
        public Int32? CODIGOPRODUTOTIPO { get; set; }

        public Int32? CODIGOCOZINHA { get; set; }

        [NotMapped]
        public Int32? CODIGOCOZINHA_original { get; set; }

        /// <summary>
        /// An Int16?, the same type as CONFIGICMS.CODIGO, so a code from that table can be assigned
        /// without conversion.
        /// </summary>
        public Int16? CONFIGICMS { get; set; }

        [NotMapped]
        public Int16? CONFIGICMS_original { get; set; }

        [StringLength(100)]
        [Required]
        public String NOME { get; set; }

        public Decimal PRECOVENDA { get; set; }

        /// <summary>
        /// Whole-number stock here, unlike the nullable decimals in PRODUTODETALHE. Both values are
        /// 0 on a new object.
        /// </summary>
        public Int32 ESTOQUEMINIMO { get; set; }

        public Int32 ESTOQUEATUAL { get; set; }

        /// <summary>
        /// A one-character string here, but a Boolean in PRODUTODETALHE.ESTOQUECONTROLADO.
        /// </summary>
        [StringLength(1)]
        [Required]
        public String ESTOQUECONTROLADO { get; set; }

        [StringLength(1)]
        [Required]
        public String DESCONTINUADO { get; set; }

        public Decimal? PRECOCUSTO { get; set; }

        [StringLength(1)]
        public String ITEMPORKG { get; set; }

        [StringLength(15)]
        public String CODIGOPERSONALIZADO { get; set; }

        [StringLength(1)]
        [Required]
        public String ITEMCOZINHA { get; set; }

        [StringLength(1)]
        [Required]
        public String ISENTOTAXASERVICO { get; set; }

        /// <summary>
        /// Not mapped, so it is never loaded or saved with the row.
        /// </summary>
        [NotMapped]
        [StringLength(5)]
        public String UNIDADECOMERCIALIZACAO { get; set; }

        /// <summary>
        /// Nullable here, but non-nullable in CONFIGICMS.
        /// </summary>
        public Int16? CFOP { get; set; }

        [StringLength(3)]
        public String SITUACAOTRIBUTARIA { get; set; }

        public Int16? ORIGEMMERCADORIA { get; set; }

        public Int16? MODALIDADEBCICMS { get; set; }

        [StringLength(8)]
        public String NCM { get; set; }

        public Decimal? ALIQUOTATRANSPARENCIA { get; set; }

        public Decimal? ALIQUOTAICMS { get; set; }

        public Decimal? PERCENTUALREDUCAOBCICMS { get; set; }

        /// <summary>
        /// UTILIZANFCE and USACONFIGICMS are non-nullable Int16 values, so they are 0 on a new
        /// object unless set.
        /// </summary>
        public Int16 UTILIZANFCE { get; set; }

        public Int16 USACONFIGICMS { get; set; }

        [StringLength(7)]
        public String CEST { get; set; }

        [StringLength(500)]
        public String DESCRICAO { get; set; }

        [StringLength(1)]
        [Required]
        public String COMANDAMOBILE { get; set; }

        [StringLength(1)]
        [Required]
        public String CARDAPIODIGITAL { get; set; }

        [StringLength(1)]
        [Required]
        public String MELDANIA { get; set; }

        /// <summary>
        /// Up to 5000 characters. Null passes because the column is not Required.
        /// </summary>
        [StringLength(5000)]
        public String MODOPREPARO { get; set; }

        [StringLength(2)]
        public String SITUACAOTRIBUTARIAPIS { get; set; }

        [StringLength(2)]
        public String SITUACAOTRIBUTARIACOFINS { get; set; }

        public Boolean PERSONALIZAVEL { get; set; }

        public Decimal? ALIQUOTAPIS { get; set; }

        [StringLength(1)]
        public String TIPOALIQUOTAPIS { get; set; }

        public Decimal? ALIQUOTACOFINS { get; set; }

        [StringLength(1)]
        public String TIPOALIQUOTACOFINS { get; set; }

        public Int32? VALIDADEDIAS { get; set; }

        [StringLength(3)]
        public String EXTIPI { get; set; }

        public Int16? CODIGOUNIDADECOMERCIAL { get; set; }
    }
}
